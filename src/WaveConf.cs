/// <summary>
/// Reads a wave's settings from a Document once, at construction, into read-only fields, using 0
/// for missing numbers and an empty story id. The document is kept so Has can test for any other
/// key.
/// </summary>
public class WaveConf
{
	public readonly float length;
	public readonly int timeLimit;
	public readonly int dotDamage;
	public readonly float dotIntervalSec;
	public readonly int dotIncrease;
	public readonly string storyId;
	public readonly float monsterSpeedRate;
	public readonly float unitSpeedRate;

    private Document document;

	public WaveConf( Document document ){
        this.document = document;

		length            = document.f( "length", 0 );
		timeLimit         = document.i( "time_limit", 0 );
		dotDamage         = document.i( "dot_damage", 0 );
		dotIntervalSec    = document.f( "dot_interval_sec", 0 );
		dotIncrease       = document.i( "dot_increase", 0 );
		storyId           = document.s( "story_id", string.Empty );
		monsterSpeedRate  = document.f( "monster_speed_rate", 0 );
		unitSpeedRate     = document.f( "unit_speed_rate", 0 );
	}

    public bool Has( string name ){
        return document.has( name );
    }
}
