using UnityEngine;

/// <summary>
/// Tells whether the environment is being generated; the generation sets it while it works.
/// </summary>
public class LoadingEffect : MonoBehaviour {

    public bool loading;
}
