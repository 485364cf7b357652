// Stand-in for the Detonator explosion asset (Asset Store), written from the game's calls: Explode plays the
// explosion's particle systems and, unless bool_destroyOnFinish is false, removes the explosion object once
// it has played.
using UnityEngine;

public class Detonator : MonoBehaviour
{
    public float size = 10f;
    public float duration = 3f;
    public bool explodeOnStart = true;
    public bool bool_destroyOnFinish = true;

    void Start()
    {
        if (explodeOnStart) Explode();
    }

    public void Explode()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) ps.Play();
        if (bool_destroyOnFinish) Destroy(gameObject, duration);
    }
}
