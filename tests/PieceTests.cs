/*
 * Drives the scene from Program.BuildScene through Program.Step and checks the console log and the
 * state of its AudioSources and AudioReverbZone. Each test gets a fresh instance, so it starts
 * with a new scene, an empty log and frame zero. Run gives each frame a clock of frame/60 seconds,
 * and RunUntil steps single frames until a condition holds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The stand-in's clock and keys are static: these tests must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PieceTests
{
    /// <summary>
    /// Console.SetOut sends Debug.Log output here, so the assertions search this text.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private readonly GameObject scene;
    private readonly AudioSource[] voices;
    /// <summary>
    /// Counts the steps since construction: the first Step runs at 0 s and the 60th at 59/60 s.
    /// </summary>
    private int frame;

    public PieceTests()
    {
        Console.SetOut(log);
        scene = Program.BuildScene();
        // The tests treat index 0 as aud1 through index 3 as aud4, in the order the components
        // were added.
        voices = scene.GetComponents<AudioSource>();
    }

    // Runs frames at 60 a second through Program's frame step; the key is released in the first.
    private void Run(int frames, KeyCode? key = null)
    {
        for (int i = 0; i < frames; i++)
        {
            // For example, Run(2) on a fresh instance steps at 0 s and 1/60 s, and only the first
            // of those frames gets the key.
            Program.Step(scene, frame++ / 60f, i == 0 ? key : null);
        }
    }

    private void RunUntil(Func<bool> done)
    {
        // The limit is 3600 frames, one minute of clock. The condition is checked before each
        // frame, so no frame runs if it already holds.
        for (int i = 0; i < 60 * 60 && !done(); i++)
        {
            Run(1);
        }
        // Fails the test if the minute passes without the condition holding.
        Assert.True(done());
    }

    [Fact]
    public void ThePieceStartsVoicesOneAndTwoAndFadesThemIn()
    {
        Run(1);
        Assert.Equal(new[] { -1f, 1f, -1f, 1f }, voices.Select(v => v.panStereo));
        Assert.Equal(new[] { true, true, false, false }, voices.Select(v => v.isPlaying));
        Assert.Contains("aud1.pitch: 1, which is 277.18hz, the original.\naud1 has started", log.ToString());
        Assert.Contains("aud2 has started", log.ToString());
        Run(59);
        Assert.Equal(0.006f, voices[0].volume, 4);
    }

    [Fact]
    public void NumberKeysSwitchTheirVoiceOffAndOn()
    {
        Run(1, KeyCode.Alpha1);
        Assert.Contains("aud1 Off", log.ToString());
        Assert.False(voices[0].isPlaying);
        Run(1, KeyCode.Alpha3);
        Assert.Contains("aud3 On", log.ToString());
        Assert.True(voices[2].isPlaying);
        Assert.False(voices[0].isPlaying);
        Run(1, KeyCode.Alpha1);
        Assert.Contains("aud1 On", log.ToString());
        Assert.True(voices[0].isPlaying);
    }

    [Fact]
    public void KeyMLetsThePieceEnd()
    {
        Run(1);
        Run(1, KeyCode.M);
        // Marks the current log length, so the later check only scans output written after M.
        int held = log.ToString().Length;
        Assert.Contains("holdEverything enabled", log.ToString());
        Run(60 * 30);
        Assert.DoesNotContain("has started", log.ToString().Substring(held));
        Assert.All(voices, v => Assert.False(v.isPlaying));
    }

    [Fact]
    public void TheReverbZoneIsSweptEveryFrame()
    {
        AudioReverbZone zone = scene.GetComponent<AudioReverbZone>();
        Assert.Equal(AudioReverbPreset.User, zone.reverbPreset);
        Assert.Equal(10000f, zone.minDistance);
        Assert.Equal(20000f, zone.maxDistance);
        Run(2);
        Assert.Equal(-1000, zone.room);
        Assert.Equal(0.122f, zone.decayHFRatio, 4);
        Assert.Equal(0.13f, zone.decayTime, 4);
        Assert.Equal(-1998, zone.reverb);
        Assert.Equal(-9998, zone.reflections);
        Assert.Equal(new[] { 0.001f, 0.1f, 0.1f, 50f }, new[] { zone.reverbDelay, zone.reflectionsDelay, zone.diffusion, zone.density });
    }

    [Fact]
    public void ReverbTurnsBackAtEachBound()
    {
        AudioReverbZone zone = scene.GetComponent<AudioReverbZone>();
        Run(4000);
        // The reverb rises one step per frame. At each bound the next frame turns it around, so
        // 2000 is followed by 1999.
        Assert.Equal(2000, zone.reverb);
        Run(1);
        Assert.Equal(1999, zone.reverb);
        Run(4000);
        Assert.Equal(-2001, zone.reverb);
        Run(1);
        Assert.Equal(-2000, zone.reverb);
    }

    [Fact]
    public void PartnersHandOverAtThreeQuartersAndTheOneHandingOverIsMuted()
    {
        Run(1);
        RunUntil(() => voices[2].isPlaying);
        Assert.True(voices[0].isPlaying);
        Assert.InRange(voices[0].timeSamples, 7500, 7540);
        RunUntil(() => !voices[0].isPlaying);
        RunUntil(() => voices[0].isPlaying);
        Assert.InRange(voices[2].timeSamples, 7500, 7540);
    }

    [Fact]
    public void EachStartStepsSevenToThirteenFromTheVoiceItFollowsAndLogsItsHz()
    {
        Run(1);
        voices[0].pitch = 0.99f; // so that voice 3 starts below the original pitch
        float[] pitch = voices.Select(v => v.pitch).Prepend(0f).ToArray();
        // follows[v] is the voice whose pitch voice v steps from. Index 0 is unused, which lines
        // up with the 0 prepended to pitch.
        int[] follows = { 0, 3, 1, 1, 2 };
        int from = log.ToString().Length;
        // Releasing 3 in the first frame switches aud3 on, so every voice takes part.
        Run(60 * 60, KeyCode.Alpha3);
        MatchCollection starts = Regex.Matches(log.ToString().Substring(from), @"aud(\d)\.pitch: ([\d.]+), which is ([\d.]+)hz");
        Assert.True(starts.Count > 8);
        foreach (Match start in starts)
        {
            int voice = int.Parse(start.Groups[1].Value);
            float started = float.Parse(start.Groups[2].Value, CultureInfo.InvariantCulture);
            Assert.InRange(Math.Abs(started - pitch[follows[voice]]) * 4417.6, 6.99, 13.01);
            // The logged Hz is 277.18 at pitch 1 and changes by 4417.6 per unit of pitch. For
            // example, pitch 1.002 gives 277.18 + 8.8352 = 286.0152.
            Assert.Equal(277.18 + (started - 1) * 4417.6, double.Parse(start.Groups[3].Value, CultureInfo.InvariantCulture), 2);
            // Records the new pitch, so a later voice that follows this one is compared against
            // it.
            pitch[voice] = started;
        }
    }
}
