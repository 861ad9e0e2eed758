/*
 * Keeps a pool of background particles and a white flash overlay behind gameplay. Start clones one
 * scene particle into a pool under the same parent, scatters the clones at random and hides them,
 * then hooks game, level and timer events. A loaded level gives every particle a sprite and a
 * scale range, taken from arrays indexed by level ID. Game start resets and hides the particles,
 * and the first beat shows them. ShowWhitePlane separately restarts a coroutine that fades the
 * overlay sprite from a chosen alpha to clear.
 */
using UnityEngine;
using System.Collections;

public class BgParticlesManager : MonoBehaviour 
{
    public bool enableBgParticles;
    private static BgParticlesManager instance = null;

    public GameObject firstParticle;
    public Vector2 fromPos;
    public Vector2 toPos;

    public Camera gameplayCamera;
    public SpriteRenderer bgWhitePlaneRend;
    
    private BgParticle[] allParticles;

    public int particlesCount = 20;

    public Sprite[] sprites;

    public float[] minScales;
    public float[] maxScales;

    /// <summary>
    /// Finds the scene's instance on first use and caches it; returns null while none exists, so
    /// callers must check before use.
    /// </summary>
    public static BgParticlesManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(BgParticlesManager)) as BgParticlesManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    private void Start()
    {

        // The overlay starts hidden whatever the other settings are; only the flash coroutine
        // enables it.
        bgWhitePlaneRend.enabled = false;

        // Without a template particle, or with particles disabled, no pool is built and no event
        // handlers are attached, so the handlers below never run.
        if (firstParticle == null)
        {
            return;
        }

        if (!enableBgParticles)
        {
            return;
        }

        // Slot 0 holds the template itself, so only particlesCount - 1 clones are made;
        // particlesCount must be at least 1.
        allParticles = new BgParticle[particlesCount];

        allParticles[0] = firstParticle.GetComponent<BgParticle>();

        Transform empty = firstParticle.transform.parent;

        for (int i = 1; i < particlesCount; i++)
        {
            Transform clone = Instantiate(firstParticle).transform;
            clone.parent = empty;
            clone.localPosition = GetRandomPos();
            allParticles[i] = clone.GetComponent<BgParticle>();
            // Clones draw sample indexes 0 to 15, because Random.Range with int arguments excludes
            // the upper bound, while the template below draws 0 to 63.
            allParticles[i].sampleIndex = GetRandomSampleIndex();
            clone.localRotation = Quaternion.identity;
            allParticles[i].Hide();
        }

        allParticles[0].Hide();

        firstParticle.transform.localPosition = GetRandomPos();
        firstParticle.GetComponent<BgParticle>().sampleIndex = Random.Range(0, 64);

        // Detaching the shared parent keeps the pool at its world placement but stops it following
        // its former parent's transform.
        empty.parent = null;

        // Subscriptions happen only after the pool exists, so the handlers can index allParticles
        // without a null check.
        GameManager.Instance.OnGameStart += HandleGameStart;
        LevelManager.Instance.OnLevelLoadIsDone += HandleOnLevelLoaded;

        GameTimer.Instance.OnFirstBeat += HandleFirstBeat;
    }

    public Vector3 GetRandomPos()
    {
        // Picks a local position uniformly inside the rectangle spanned by fromPos and toPos, on z
        // = 0.
        return new Vector3(Random.Range(fromPos.x, toPos.x), Random.Range(fromPos.y, toPos.y), 0);
    }

    public int GetRandomSampleIndex()
    {
        return Random.Range(0, 16);
    }

    void HandleOnLevelLoaded(int levelID)
    {
        if (!enableBgParticles)
        {
            return;
        }

        // levelID indexes sprites, minScales and maxScales, so each array needs an entry for every
        // level that can load.
        SetParticles(levelID);

        for (int i = 0; i < allParticles.Length; i++)
        {
            allParticles[i].SetMinMaxScale(minScales[levelID], maxScales[levelID]);
        }
    }

    public void SetParticles(int levelID)
    {
        if (allParticles != null)
        {
            for (int i = 0; i < allParticles.Length; i++)
            {
                allParticles[i].SetSprite(sprites[levelID]);
            }
        }
    }

    private void HandleGameStart()
    {
        HideAllParticles();

        if (!enableBgParticles)
        {
            return;
        }

        for (int i = 0; i < allParticles.Length; i++)
        {
            allParticles[i].ResetOnGameStart();
            allParticles[i].Hide();
        }
    }

    private void HandleFirstBeat()
    {
        if (!enableBgParticles)
        {
            return;
        }

        for (int i = 0; i < allParticles.Length; i++)
        {
            allParticles[i].Show();
        }
    }

    private int whitePlaneCount = 1;

    private float whitePlaneAlpha;
    private float whitePlaneSpeed;

    public void ShowWhitePlane(float _whitePlaneAlpha = 0.33f, float _whitePlaneSpeed = 8)
    {
        whitePlaneAlpha = _whitePlaneAlpha;
        whitePlaneSpeed = _whitePlaneSpeed;

        // Restarting by string name stops a flash still in progress, so a new call begins again
        // from full alpha with the new values.
        StopCoroutine("ShowWhitePlaneCor");
        StartCoroutine("ShowWhitePlaneCor");
    }

    private IEnumerator ShowWhitePlaneCor()
    {
        Color c1 = new Color(1, 1, 1, whitePlaneAlpha);
        Color c0 = new Color(1, 1, 1, 0);
        do
        {
            bgWhitePlaneRend.color = c1;
            bgWhitePlaneRend.enabled = true;

            float factor = 0;

            do
            {
                // factor eases toward 1.05 rather than 1 so it actually crosses 1 and the loop
                // ends. For example, speed 8 at 60 fps gives a step of about 0.13, so factor goes
                // 0.14, 0.26, 0.37 and passes 1 after about 22 frames.
                factor = Mathf.Lerp(factor, 1.05f, Time.deltaTime * whitePlaneSpeed);
                bgWhitePlaneRend.color = Color.Lerp(c1, c0, factor);
                yield return 0;
            }
            while (factor < 1);
        }
        while (--whitePlaneCount > 0);
        // whitePlaneCount starts at 1 and this code only decrements it, so the outer loop runs one
        // fade per call before the overlay is disabled.
        bgWhitePlaneRend.enabled = false;
    }

    public void HideAllParticles()
    {
        // Does nothing when the pool was never built.
        if (allParticles != null)
        {
            for (int i = 0; i < allParticles.Length; i++)
            {
                allParticles[i].Hide();
            }
        }
    }

}
