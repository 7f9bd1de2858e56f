/*
 * Sweeps the settings of the AudioReverbZone on this object back and forth every frame, so its
 * reverb keeps changing. Start switches the zone to the User preset with a very large range.
 * Update adds each inc step to its rz value, flips the step's sign when the value crosses a bound,
 * and writes the values to the zone. Room, reverb delay, reflections delay, diffusion and density
 * are written unchanged every frame.
 */
using UnityEngine;

public class reverbAnimator : MonoBehaviour {

    public AudioReverbZone reverbZone;

    /// <summary>
    /// Each inc field is a per-frame step and each rz field the current value. Only the steps'
    /// signs ever change, so frame rate sets the sweep speed.
    /// </summary>
    private int incRoom = 1;
    private int rzRoom = -1000;

    private float incDecayHFRatio = 0.001f;
    private float rzDecayHFRatio = 0.12f;

    private float incDecayTime = 0.005f;
    private float rzDecayTime = 0.12f;

    private int incReverb = 1;
    private int rzReverb = -2000;

    private float incReverbDelay = 0.0001f;
    private float rzReverbDelay = 0.001f;

    private int incReflections = 1;
    private int rzReflections = -10000;

    private float incReflectionsDelay = 0.0001f;
    private float rzReflectionsDelay = 0.1f;

    private float incDiffusion = 0.01f;
    private float rzDiffusion = 0.1f;

    private float incDensity = 0.05f;
    private float rzDensity = 50f;


    void Start () {

        reverbZone = GetComponent<AudioReverbZone>();
        reverbZone.enabled = true;
        // The User preset makes the zone use the property values set below and in Update.
        reverbZone.reverbPreset = AudioReverbPreset.User;

        reverbZone.minDistance = 10000f;
        reverbZone.maxDistance = 20000f;


	}
	
	// Update is called once per frame
	void Update () {

        reverbZone.room = rzRoom;


        // Bounds are checked after the step, so a value can pass a bound by one step before
        // turning. For example, the ratio climbs 0.001 per frame from 0.12, reaches 2 after about
        // 1880 frames, then falls back to 0.11.
        rzDecayHFRatio = rzDecayHFRatio + incDecayHFRatio;

        if (rzDecayHFRatio <= 0.11f)
        {
            incDecayHFRatio = incDecayHFRatio * -1;

        }

        if (rzDecayHFRatio >= 2f)
        {
            incDecayHFRatio = incDecayHFRatio * -1;
        }

        reverbZone.decayHFRatio = rzDecayHFRatio;


        rzDecayTime = rzDecayTime + incDecayTime;

        if (rzDecayTime <= 0.11f)
        {
            incDecayTime = incDecayTime * -1;

        }

        if (rzDecayTime >= 20f)
        {
            incDecayTime = incDecayTime * -1;
        }

        reverbZone.decayTime = rzDecayTime;

        // Rises 1 per frame from −2000 to 2000, about 4000 frames. The low bound of −2001 lets the
        // downward sweep go one unit below the start.
        rzReverb = rzReverb + incReverb;

        if (rzReverb <= -2001)
        {
            incReverb = incReverb * -1;

        }

        if (rzReverb >= 2000)
        {
            incReverb = incReverb * -1;
        }

        reverbZone.reverb = rzReverb;

        reverbZone.reverbDelay = rzReverbDelay;


        // Starts at its low bound, but the first step moves it to −9999, so the low check does not
        // flip it at start.
        rzReflections = rzReflections + incReflections;

        if (rzReflections <= -10000)
        {
            incReflections = incReflections * -1;

        }

        if (rzReflections >= 1000)
        {
            incReflections = incReflections * -1;
        }

        reverbZone.reflections = rzReflections;

        reverbZone.reflectionsDelay = rzReflectionsDelay;

        reverbZone.diffusion = rzDiffusion;

        reverbZone.density = rzDensity;






    }
}
