/*
 * Runs GameDataManager and LangService through GameController's own start, each test on a fresh
 * temp save folder, with PlayerLoop frames run until the first sync has loaded data. Server copies
 * the dataserver stub files into a temp folder and rewrites their timestamp; Offline names a
 * folder that is never created, so those runs have no server to read. Console output is captured
 * so tests can search the log. Dispose restores stdout, resets the loop and sets
 * MxparserThread.EvaluationDone back to 1, so a test that left the parser marked busy cannot stall
 * the next one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Drarelin;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The game data from the start: GameController on a fresh save folder, the data server's
/// stand-in copied to a temp folder and reached through file:// URLs.
/// </summary>
public class GameDataTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own root folder.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "gamedatatests_" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out;

    public GameDataTests()
    {
        Application.persistentDataPath = Path.Combine(root, "persistent");
        // Redirected in the constructor, so every line logged during the test reaches log.
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        PlayerLoop.Reset();
        // 1 is the idle value; the last test sets it to 0 to imitate a run still going on the
        // parser thread.
        SmokittenThreading.MxparserThread.EvaluationDone = 1;
    }

    /// <summary>A copy of stubs/dataserver with this timestamp.</summary>
    string Server(string timestamp)
    {
        string stub = AppContext.BaseDirectory;
        // Walks up from the test binaries' folder to the first ancestor that holds
        // stubs/dataserver.
        while (!Directory.Exists(Path.Combine(stub, "stubs", "dataserver")))
        {
            stub = Path.GetDirectoryName(stub);
        }
        string dir = Path.Combine(root, "server");
        Directory.CreateDirectory(dir);
        foreach (string file in Directory.GetFiles(Path.Combine(stub, "stubs", "dataserver")))
        {
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
        }
        // Written after the copy, so it replaces whatever timestamp the stub files carry.
        File.WriteAllText(Path.Combine(dir, "timestamp_1.txt"), timestamp);
        return dir;
    }

    /// <summary>
    /// The trailing slash makes file names appended to the URL land inside the folder: Url(dir) +
    /// "localization_1.json".
    /// </summary>
    static string Url(string dir) => new Uri(dir + "/").AbsoluteUri;

    /// <summary>Starts the scene's root and runs frames until its first sync has ended.</summary>
    GameController Run(string server, string localizationUrl = null, Action<GameController> afterAwake = null)
    {
        PlayerLoop.Reset();
        GameObject go = new GameObject("GameController");
        // The object is inactive while the component is added, so Awake runs at SetActive(true).
        // The URLs are set after that but before the first frame runs.
        go.SetActive(false);
        GameController game = go.AddComponent<GameController>();
        go.SetActive(true);
        game.gameSettings.dataServerUrl = Url(server);
        game.gameSettings.localizationSourceUrl = localizationUrl ?? Url(server) + "localization_1.json";
        afterAwake?.Invoke(game);
        Frames(() => GameDataManager.instance.isLoaded);
        return game;
    }

    static void Frames(Func<bool> until)
    {
        // At most 5000 frames, with a 1 ms sleep each so download and parser threads can move on.
        // The final assert fails the test if the condition never became true.
        for (int i = 0; i < 5000 && !until(); i++)
        {
            PlayerLoop.Frame();
            Thread.Sleep(1);
        }
        Assert.True(until());
    }

    static void Sync()
    {
        bool done = false;
        GameDataManager.instance.SyncGameData(() => done = true, null);
        Frames(() => done);
    }

    static GameData Data => GameDataManager.instance.gameData;

    static LocalSaveFile Save()
    {
        LocalSaveFile save = new LocalSaveFile(SaveManager.saveGameFolder, "gamedatacache.dat", false);
        Assert.True(save.LoadFromFile());
        return save;
    }

    string Offline => Path.Combine(root, "offline");

    [Fact]
    public void FirstRunLoadsBundledCacheTranslated_LaterRunLoadsSaveAndProfile()
    {
        int ready = 0;
        // The listener is added in afterAwake, so it exists before the profile becomes ready; the
        // assert shows it fired exactly once.
        GameController game = Run(Offline, null, g => g.OnProfileReady.AddEventListener(() => ready++, 0));
        Assert.Equal(1, ready);
        // With no server, the data comes from the bundled cache, translated to English.
        Assert.Equal(new[] { "Drink water", "Move" }, Data.advices.Select(a => a.title));
        Assert.Equal("Your blood is free of carbon monoxide.", Data.healthSuccesses[0].message);
        Assert.True(Data.impactMeasurementQuestions[0].isValid);
        Assert.Equal("A lot", Data.impactMeasurementQuestions[0].answers.answersLabels[2]);
        Assert.Equal(SchedulerEventType.ImpactMeasure, Data.impactMeasurementQuestions[0].eventType);
        Assert.Equal(GameSuccessType.NB_BERSERK, Data.gamesuccesses[0].gameSuccessType);
        Assert.Equal("Appointment", Data.rdvs[0].title);
        DateTime start = game.scheduleService.programStart;

        LocalSaveFile save = Save();
        // The first run writes the bundled cache's timestamp into the save.
        Assert.Equal(1717200000, save.lastSavedTimestamp);
        GameData saved = JsonConvert.DeserializeObject<GameData>(save.content);
        // One advice is removed and the save rewritten, so the next run shows it loads the save,
        // not the bundled cache. Only one advice is left after it.
        saved.advices.RemoveAt(1);
        save.content = JsonConvert.SerializeObject(saved);
        // Setting content marks the save dirty, and a successful write clears the flag.
        Assert.True(save.isDirty);
        Assert.True(save.WriteToFile());
        Assert.False(save.isDirty);

        game = Run(Offline);
        Assert.Equal("Drink water", Data.advices.Single().title);
        // The program start read on the second run equals the first run's, so it is persisted.
        Assert.Equal(start, game.scheduleService.programStart);
    }

    [Fact]
    public void SyncDownloadsNewerDataAndLocalization_WritesSave_DispatchesOnLoaded()
    {
        int loaded = 0;
        // The server's 1719800000 is newer than the bundled 1717200000, so the first sync
        // downloads three advices. It saves them with the server's timestamp and the required save
        // version, and fires OnLoaded once.
        Run(Server("1719800000"), null, g => GameDataManager.instance.OnLoaded.AddEventListener(() => loaded++, 0));
        Assert.Equal(1, loaded);
        Assert.Equal(new[] { "Drink water", "Move", "Breathe deeply" }, Data.advices.Select(a => a.title));
        LocalSaveFile save = Save();
        Assert.Equal(1719800000, save.lastSavedTimestamp);
        Assert.Equal(GameDataManager.requiredLocalSaveVersion, save.version);
        Assert.Equal(3, JsonConvert.DeserializeObject<GameData>(save.content).advices.Count);

        // The synced terms outlive the session, as the data that needs them does.
        Run(Offline);
        Assert.Equal("Breathe deeply", Data.advices[2].title);
    }

    [Fact]
    public void TimestampGate_OnlyATimestampBeyondTheMarginDownloads()
    {
        string server = Server("1719800000");
        Run(server);
        string dataFile = Path.Combine(server, "gamedata_1.json");
        // The served data is cut to two advices. The first three timestamps (equal, 5 above, and
        // the non-numeric "soon") do not download, so three advices remain. Only 1719800006, 6
        // above the saved value, passes the margin and brings two.
        GameData served = JsonConvert.DeserializeObject<GameData>(File.ReadAllText(dataFile));
        served.advices.RemoveAt(2);
        File.WriteAllText(dataFile, JsonConvert.SerializeObject(served));

        foreach (string kept in new[] { "1719800000", "1719800005", "soon" })
        {
            File.WriteAllText(Path.Combine(server, "timestamp_1.txt"), kept);
            Sync();
            Assert.Equal(3, Data.advices.Count);
        }

        File.WriteAllText(Path.Combine(server, "timestamp_1.txt"), "1719800006");
        Sync();
        Assert.Equal(2, Data.advices.Count);
        Assert.Equal(1719800006, Save().lastSavedTimestamp);
    }

    [Fact]
    public void BundledCacheForcesOneSyncWhateverTheTimestamp()
    {
        // A timestamp of 1000 is older than the bundled one, yet the first run still downloads and
        // saves 1000. A later sync at the same timestamp ignores an empty advice list on the
        // server.
        string server = Server("1000");
        Run(server);
        Assert.Equal(3, Data.advices.Count);
        Assert.Equal(1000, Save().lastSavedTimestamp);

        File.WriteAllText(Path.Combine(server, "gamedata_1.json"), "{\"advices\":[]}");
        Sync();
        Assert.Equal(3, Data.advices.Count);
    }

    [Fact]
    public void OutdatedSaveVersionForcesASyncAtTheNextStart()
    {
        // The offline save has version 0. Because that is below
        // GameDataManager.requiredLocalSaveVersion, the next start downloads even though the
        // server's timestamp equals the bundle's.
        Run(Offline);
        Assert.Equal(0, Save().version);
        Run(Server("1717200000"));
        Assert.Equal(3, Data.advices.Count);
        Assert.Equal(GameDataManager.requiredLocalSaveVersion, Save().version);
    }

    [Fact]
    public void FailedSaveWritesEndTheSyncAndKeepLocalData()
    {
        // A directory at the save file's path makes the write fail. The sync still ends, the two
        // bundled advices stay, autoSave stays on, and the failure is logged.
        Directory.CreateDirectory(Path.Combine(SaveManager.saveGameFolder, "gamedatacache.dat"));
        Run(Server("1719800000"));
        Assert.Equal(2, Data.advices.Count);
        Assert.True(GameDataManager.instance.autoSave);
        Assert.Contains("COULDN'T WRITE LOCAL SAVE FILE", log.ToString());
    }

    [Fact]
    public void FailedLocalizationSyncKeepsLocalData()
    {
        string server = Server("1719800000");
        // The localization URL names a file that does not exist. Loading still finishes, but the
        // data and the saved timestamp stay at the bundle's values and the failure is logged.
        Run(server, Url(server) + "missing.json");
        Assert.True(GameDataManager.instance.isLoaded);
        Assert.Equal(2, Data.advices.Count);
        Assert.Equal(1717200000, Save().lastSavedTimestamp);
        Assert.Contains("can't download localization source", log.ToString());
    }

    [Fact]
    public void UnreadableSaveFallsBackToBundledCache()
    {
        Directory.CreateDirectory(SaveManager.saveGameFolder);
        // Content the save file cannot load makes the start fall back to the bundled cache and
        // rewrite the save from it.
        File.WriteAllText(Path.Combine(SaveManager.saveGameFolder, "gamedatacache.dat"), "\u0001garbage");
        Run(Offline);
        Assert.Equal(2, Data.advices.Count);
        Assert.Equal(1717200000, Save().lastSavedTimestamp);
    }

    [Fact]
    public void LanguageChangeRetranslates_MissingTermGivesKey()
    {
        Run(Offline);
        int changes = 0;
        LangService.instance.OnLanguageChange.AddEventListener(() => changes++, -1);
        // One language change fires the event once and retranslates advices, answer labels and
        // appointments.
        LangService.instance.SetLanguage("fr");
        Assert.Equal(1, changes);
        Assert.Equal("Buvez de l'eau", Data.advices[0].title);
        Assert.Equal("Beaucoup", Data.impactMeasurementQuestions[0].answers.answersLabels[2]);
        Assert.Equal("Rendez-vous", Data.rdvs[0].title);

        // A key with no term gives the key itself as the text and logs a warning; other entries
        // are still translated.
        Data.advices[0].titleKey = "advice_9_title";
        LangService.instance.SetLanguage("en");
        Assert.Equal("advice_9_title", Data.advices[0].title);
        Assert.Equal("Move", Data.advices[1].title);
        Assert.Contains("Warning: [LangService] missing term 'advice_9_title'", log.ToString());
    }

    [Fact]
    public void AnswersTextNotJsonLeavesQuestionInvalid()
    {
        string server = Server("1719800000");
        string source = Path.Combine(server, "localization_1.json");
        var terms = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(source));
        // The answers term must be JSON. A plain comma list leaves the question invalid with null
        // answers and logs an error naming question 301.
        terms["en"]["impact_1_answers"] = "Not at all, A little, A lot";
        File.WriteAllText(source, JsonConvert.SerializeObject(terms));
        Run(server);
        Assert.Equal(3, Data.advices.Count);
        Assert.False(Data.impactMeasurementQuestions[0].isValid);
        Assert.Null(Data.impactMeasurementQuestions[0].answers);
        Assert.Contains("error parsing answers for 301", log.ToString());
    }

    [Fact]
    public void EvaluationComputesConditionsWithScheduleArguments()
    {
        LocalSaveFile profile = new LocalSaveFile(SaveManager.saveGameFolder, "profile", false);
        // The profile holds the program start as a round-trip ("o") date, 10 days and one minute
        // ago, so exactly 10 whole days have passed; progress is then 10/28.
        profile.content = DateTime.Now.AddDays(-10).AddMinutes(-1).ToString("o");
        Assert.True(profile.WriteToFile());
        GameController game = Run(Offline);
        Assert.Equal(10 / 28d, game.scheduleService.GetNormalizedProgress(), 3);

        // A broken expression makes the second event's condition false and logs an error for event
        // 102. The other results and the days argument (10) still come through, and evalProgress
        // counts all 5 events.
        Data.advices[1].conditionExpr = "days >=";
        List<PopupEventData> events = Data.advices.Concat(Data.healthSuccesses).ToList();
        bool done = false;
        Assert.True(GameDataManager.instance.ThreadedGameDataEval(events, () => done = true));
        Frames(() => done);
        Assert.Equal(new[] { true, false, true, true, false }, events.Select(e => e.conditionResult));
        Assert.Equal(10d, events[0].argumentValues["days"]);
        Assert.Equal(1, SmokittenThreading.MxparserThread.EvaluationDone);
        Assert.Equal(5, SmokittenThreading.MxparserThread.evalProgress);
        Assert.Contains("Error: [MxparserThread] can't evaluate event 102", log.ToString());
    }

    [Fact]
    public void SyncStopsOnlyItsOwnCoroutine_EvaluationGoesOn()
    {
        Run(Offline);
        bool done = false;
        // The evaluation is started before a sync. The sync stops only its own coroutine, so the
        // evaluation's callback still arrives with results.
        GameDataManager.instance.ThreadedGameDataEval(Data.advices, () => done = true);
        Sync();
        Frames(() => done);
        Assert.True(Data.advices[0].conditionResult);
    }

    [Fact]
    public void RequestsWhileTheParserIsStillBusyRunOneEvaluation()
    {
        Run(Offline);
        // An earlier run is still going on the parser thread.
        SmokittenThreading.MxparserThread.EvaluationDone = 0;
        int done = 0;
        // While the flag reads busy, two requests give just one callback after a frame. Once the
        // flag returns to 1 the second follows, and the advices get their results.
        GameDataManager.instance.ThreadedGameDataEval(Data.advices, () => done++);
        GameDataManager.instance.ThreadedGameDataEval(Data.healthSuccesses, () => done++);
        PlayerLoop.Frame();
        Assert.Equal(1, done);
        SmokittenThreading.MxparserThread.EvaluationDone = 1;
        Frames(() => done == 2);
        Assert.True(Data.advices[0].conditionResult);
    }
}
