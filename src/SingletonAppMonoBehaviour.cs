using UnityEngine;

/// <summary>
/// One instance per type: set in Awake, found in the scene if asked for before that, cleared when
/// it is destroyed.
/// </summary>
public class SingletonAppMonoBehaviour<T> : AppMonoBehaviour where T : AppMonoBehaviour {

    private static T _instance;

    public static T instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(T)) as T;
            }
            return _instance;
        }
    }

    protected override void Awake() {
        base.Awake();
        _instance = this as T;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if ((object)_instance == (object)this) {
            _instance = null;
        }
    }
}
