/*
 * Plays the game from its start through Host.Program.Main, feeding commands on stdin and capturing
 * stdout. The output is then cut at each "show" command, so the test can check what the screen and
 * data held before, during and after the boxing activity.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as a person runs it: the host reads commands and prints what the screen and the data
/// hold, with the data server's stand-in reached through file:// URLs.
/// </summary>
public class HostTests : IDisposable
{
    readonly TextWriter stdout = Console.Out;
    readonly TextReader stdin = Console.In;

    public void Dispose()
    {
        Console.SetOut(stdout);
        Console.SetIn(stdin);
        PlayerLoop.Reset();
    }

    [Fact]
    public void CommandsRunTheGameFromTheStart()
    {
        PlayerLoop.Reset();
        string server = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(server, "stubs", "dataserver")))
        {
            server = Path.GetDirectoryName(server);
        }
        string url = new Uri(Path.Combine(server, "stubs", "dataserver") + "/").AbsoluteUri;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // Sets French, evaluates conditions, makes BOXE available, opens boxing by pressing and
        // lifting at x 540 on PunchingBallBox, runs 10 frames, shows, exits and shows again.
        Console.SetIn(new StringReader("lang fr\neval\navailable BOXE on\ndown 540 PunchingBallBox\nup 540\nframes 10\nshow\nexit\nshow\n"));

        Host.Program.Main(new[] { "--data", Path.Combine(Path.GetTempPath(), "hosttests_" + Guid.NewGuid().ToString("N")),
            "--server", url, "--loc", url + "localization_1.json", "--seed", "2" });

        // Splitting on "> show" gives three parts: output before the first show, the first show's
        // output during boxing (French texts, close-up camera, notes), and the second show's
        // output after exit (wide camera, no notes).
        string[] shows = output.ToString().Split("> show");
        Assert.Equal(3, shows.Length);
        Assert.Contains("ready", shows[0]);
        Assert.Contains("PopupEventData 103: Respirez profondément", shows[1]);
        Assert.Contains("condition 'days >= 0'=True", shows[1]);
        Assert.Contains("condition 'days >= 5'=False", shows[1]);
        Assert.Contains("valid=True answers=Pas du tout,Un peu,Beaucoup", shows[1]);
        Assert.Contains("type=NB_BERSERK", shows[1]);
        Assert.Contains("camera: (6.00, 3.00, -4.00)", shows[1]);
        Assert.Contains("note note_", shows[1]);
        Assert.Contains("prop BOXE: available=True shaders=Drarelin/ActivityBase", shows[1]);
        Assert.Contains("island: fieldT=0 ", shows[1]);
        Assert.Contains("camera: (0.00, 40.00, -60.00)", shows[2]);
        Assert.DoesNotContain("note note_", shows[2]);
    }
}
