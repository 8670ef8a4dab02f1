/*
 * Player piece that idles until the quest plays, walks toward a stopping point, knocks back on any
 * hit, and ends the quest as a loss when its death animation finishes; Revive clears that loss
 * flag again.
 */
using UnityEngine;
using Library_SpriteStudio;

public class MainCharacter : Piece {
  public bool loseAlready;

	public float spawnPointX {
		get { return baseTr.position.x - 80; }
	}

	public float deletePointX {
		get { return baseTr.position.x - 120; }
	}

	public void UnitGoOutAnimation() {
		this.Attack();
	}

	protected override void UpdateActByAi() {
		if (! quest.IsPlaying()) {
			this.Idle();
			return;
		}

		// Two thresholds stop jitter: walking stops at x -176, but once idle it stays idle down to
		// -208, so at -200 it remains idle and at -210 walks again.
		if (
			( act.isWalk() && -176 <= baseTr.position.x ) ||
			( act.isIdle() && -208 <= baseTr.position.x )
		) {
			this.Idle();
		} else {
			this.Walk();
		}
	}

	protected override void OnDead() {
		SetAnimation(PieceAnimationType.Damage, 1, delegate(GameObject _sprite) {
			loseAlready = true;
			quest.Lose();
			return true;
		}, true);
		animationLocked = true;
	}

	protected override void OnAttack() {
		if (this.IsDead()) return;

		SetAnimation(PieceAnimationType.Attack, 1, delegate(GameObject _sprite) {
			this.Idle();
			this.ReleaseActLock();
			return true;
		}, false);
	}

	protected override void OnKnockback() {
		if (this.IsDead())
			return;

		SetAnimation(
			PieceAnimationType.Damage,
			1,
			delegate {
				this.Idle();
				this.ReleaseActLock();
				return true;
			},
			false
		);
	}

	protected override void OnDamaged(int _val) {
		if (this.IsDead())
			return;

	  this.Knockback();
	}

	protected override void ShowLifeBar() {
		lifeBar = gameObject.AddComponent<LifeBar>();
    lifeBar.Init(true, 4, 0);
	}

  public override void Revive(int _hp = -1) {
    base.Revive(_hp);

		// A bonus rate above 1 marks the revived piece with a drop icon.
		if (1f < quest.powerupButton.bonusRate)
			AddPieceIcon("icon-drop", 0, false);

    this.loseAlready = false;
  }
}
