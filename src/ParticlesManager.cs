/*
 * Emits particle bursts at a position, and shows diamonds flying by moving a second particle
 * system from one point to another. The flight runs as a coroutine. A new call stops the previous
 * flight, and the next flight clears its particles, so only one flight shows at a time. The
 * overload that takes a flag uses diamondsAnimTarget as one end of the flight.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Particle bursts and the diamonds that fly to or from the diamonds counter.
/// </summary>
public class ParticlesManager : MonoBehaviour
{
    public Transform diamondsAnimTarget;
    public ParticleSystem particles;
    public ParticleSystem diamondsParticles;
    public float diamondsSpeed = 2f;

    private static ParticlesManager instance = null;

    public static ParticlesManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ParticlesManager)) as ParticlesManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void ShowParticles(Color color, Vector3 position, int count)
    {
        particles.transform.position = position;
        // The colour is set before Emit, so the burst takes it.
        particles.startColor = color;
        particles.Emit(count);
    }

    public void ShowDiamondsAnim(Vector3 from, Vector3 to, int count)
    {
        StopAllCoroutines();
        StartCoroutine(DiamondsAnimCor(from, to, count));
    }

    /// <summary>
    /// toCounter: from position to the diamonds counter, otherwise from the counter to position.
    /// </summary>
    public void ShowDiamondsAnim(Vector3 position, int count, bool toCounter)
    {
        if (toCounter)
            ShowDiamondsAnim(position, diamondsAnimTarget.position, count);
        else
            ShowDiamondsAnim(diamondsAnimTarget.position, position, count);
    }

    private IEnumerator DiamondsAnimCor(Vector3 from, Vector3 to, int count)
    {
        // Removes what is left of a flight that was cut off.
        diamondsParticles.Clear();
        diamondsParticles.transform.position = from;
        diamondsParticles.Emit(count);

        float factor = 0;
        // factor rises by deltaTime × diamondsSpeed each frame, so at speed 2 the flight lasts
        // about 0.5 s. Clamp01 makes the last step land exactly on the end point. Scaled time
        // means the flight halts while paused.
        while (factor < 1)
        {
            factor = Mathf.Clamp01(factor + Time.deltaTime * diamondsSpeed);
            diamondsParticles.transform.position = Vector3.Lerp(from, to, factor);
            yield return null;
        }

        // The diamonds disappear on arrival.
        diamondsParticles.Clear();
    }
}
