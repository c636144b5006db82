/*
 * A lazily created singleton that keeps game data in a local save file and refreshes it from a
 * server. Awake loads the save file, or, when that fails, seeds the save from a bundled static
 * cache for the current game type; the JSON is then turned into gameData and every event is
 * initialized. SyncGameData runs a coroutine that compares the server's last-change timestamp with
 * the saved one, downloads the data, syncs localization sources, writes the save with retries and
 * reloads it. Every outcome goes through one exit that re-enables autosave, reports completion and
 * dispatches OnLoaded once. Update writes the save whenever it is dirty and autosave is on.
 * ThreadedGameDataEval feeds popup events to the expression evaluation thread, one run at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using SmokittenThreading;
using UnityEngine;

namespace Drarelin
{
    public class GameDataManager : MonoBehaviour
    {
        #region Singleton

        /// <summary>
        /// Assigned only by Create; the instance getter calls Create while this is null.
        /// </summary>
        public static GameDataManager _instance;

        public static GameDataManager instance
        {
            get
            {
                if (_instance == null)
                {
                    Create();
                }

                return _instance;
            }
        }

        /// <summary>
        ///     Create the singleton instance
        /// </summary>
        public static void Create()
        {
            // Repeated calls are no-ops once an instance exists.
            if (_instance != null)
            {
                return;
            }

            GameObject go = new GameObject("GameDataManager");
            _instance = go.AddComponent<GameDataManager>();
            // The manager survives scene loads, so its save state and coroutines carry across
            // scenes.
            DontDestroyOnLoad(go);
        }

        #endregion
        
     
        /// <summary>
        /// A reference holder for the localization result, because an iterator method cannot take
        /// out or ref parameters.
        /// </summary>
        private class LocSyncResult
        {
            public bool success = false;
        }

        /// <summary>
        /// A reference holder for the write result filled by TryWriteSave, for the same iterator
        /// reason.
        /// </summary>
        private class WriteSaveResult
        {
            public bool result = false;
        }

        #region Events
        #endregion Events

        #region Parameters
        #endregion Parameters

        #region Variables
        public string gameDataCacheFileName = "gamedatacache.dat";

        public GameData gameData;

        [HideInInspector]
        public DBuildLocalCache staticLocalCache;

        public LocalSaveFile save;

        public SignalDispatcher OnLoaded;
        [HideInInspector]
        public bool isLoaded = false;


        /// <summary>
        /// ValidateGameData compares the save version with this value, and a successful download
        /// stamps it into the save.
        /// </summary>
        public static int requiredLocalSaveVersion = 1;
        /// <summary>
        /// Set by ThreadedEval while an evaluation is in progress; a second request made meanwhile
        /// is rejected.
        /// </summary>
        private bool threadedEvalRunning = false; 

        #endregion Variables

        #region Functions

        private void Awake()
        {
            OnLoaded = new SignalDispatcher();
            
            // The resource path depends on the game type, so GameController.instance must already
            // be usable when this Awake runs.
            string path = DBuildLocalCache.GetPath(GameController.instance.gameSettings.gameType);
            staticLocalCache = Resources.Load<DBuildLocalCache>(path);

            string savefolder = SaveManager.saveGameFolder;
            save = new LocalSaveFile(savefolder, gameDataCacheFileName, SaveManager.ENCRYPT);

            // A readable save file takes priority; the bundled static cache is used only when no
            // save could be loaded. Either way an outdated save version forces the next sync.
            if (save.LoadFromFile())
            {
                PostLoad();
                ValidateGameData();
            }
            else
            {
                if (staticLocalCache != null)
                {
                    SetToLocalStaticData();
                }
            }
        }

        /// <summary>
        /// Always returns true. The work runs in a coroutine that calls onComplete when it finishes
        /// or when it is rejected.
        /// </summary>
        public bool ThreadedGameDataEval(List<PopupEventData> events, System.Action onComplete)
        {
            Log("ThreadedGameDataEval() ");

            StartCoroutine(ThreadedEval(events, onComplete));
            
            return true;
        }
        private  IEnumerator ThreadedEval(List<PopupEventData> events, System.Action onComplete)
        {
            // The flag is checked only after this end-of-frame wait, so of several requests made
            // in one frame, the first to resume claims the run.
            yield return new WaitForEndOfFrame();

            if (threadedEvalRunning)
            {
                Debug.LogError("Eval already running");
                if (onComplete != null)
                {
                    onComplete.Invoke();
                }

                yield break;
            }

            // Set before waiting, so a request arriving meanwhile is rejected.
            threadedEvalRunning = true;

            // Waits for any evaluation already on the thread to finish before its expressions are
            // cleared.
            while (MxparserThread.EvaluationDone == 0)
                yield return null;

            MxparserThread.Instance.ClearExpressions();
            // Scheduler condition arguments are updated before each event refreshes its own
            // argument values from them.
            GameController.instance.scheduleService.scheduler.UpdateConditionArguments();

            foreach (PopupEventData eventData in events)
            {
                eventData.RefreshArgumentValues();
                MxparserThread.Instance.AddGameDataEvent(eventData);
            }

            yield return new WaitForEndOfFrame();

            MxparserThread.Instance.RunEvaluation();

            yield return new WaitForEndOfFrame();
            
            while (MxparserThread.EvaluationDone == 0)
            {
                // When evalProgress is a multiple of 50, including 0, an extra frame is yielded,
                // so the loop waits two frames instead of one.
                if (MxparserThread.evalProgress % 50 == 0)
                {
                    yield return null;
                }

                yield return null;
            }

            if (onComplete != null)
            {
                onComplete.Invoke();
            }

            threadedEvalRunning = false;
        }

        /// <summary>
        /// Must be called explicitly to subscribe to LangService events; OnDestroy removes the same
        /// three listeners.
        /// </summary>
        public void START()
        {
            if (LangService.instance != null)
            {
                LangService.instance.OnAnyLocalizationChange.AddEventListener(OnAnyLocalizationChange, 0);
                LangService.instance.OnCountryChange.AddEventListener(OnCountryChange, 0);
                LangService.instance.OnLanguageChange.AddEventListener(OnLanguageChange, 0);
            }
        }

        protected void OnAnyLocalizationChange()
        {
            
        }

        protected void OnCountryChange()
        {
            
        }

        /// <summary>
        /// Re-translates every non-null event in the five event lists of gameData.
        /// </summary>
        protected void OnLanguageChange()
        {
            foreach (ImpactMeasureQuestionData question in gameData.impactMeasurementQuestions)
            {
                if (question != null)
                {
                    question.Translate();
                }
            }

            foreach (PopupEventData healthSuccess in gameData.healthSuccesses)
            {
                if (healthSuccess != null)
                {
                    healthSuccess.Translate();
                }
            }

            foreach (PopupEventData advice in gameData.advices)
            {
                if (advice != null)
                {
                    advice.Translate();
                }
            }


            foreach (GameSuccessElementData gSElement in gameData.gamesuccesses)
            {
                if (gSElement != null)
                {
                    gSElement.Translate();
                }
            }
            
            foreach (RDVEventData rdv in gameData.rdvs)
            {
                if (rdv != null)
                {
                    rdv.Translate();
                }
            }
        }
        
        private void OnDestroy()
        {
            if (LangService.instance != null)
            {
                LangService.instance.OnAnyLocalizationChange.RemoveEventListener(OnAnyLocalizationChange);
                LangService.instance.OnCountryChange.RemoveEventListener(OnCountryChange);
                LangService.instance.OnLanguageChange.RemoveEventListener(OnLanguageChange);
            }
        }
        
        /// <summary>
        /// Dispatches OnLoaded only once until GetGameData_ clears isLoaded at the start of the
        /// next sync.
        /// </summary>
        public void DispatchGameDataLoaded()
        {
            if (!isLoaded)
            {
                isLoaded = true;
                OnLoaded.Dispatch(null);
            }   
        }

        /// <summary>
        /// Copies the bundled cache's timestamp and JSON into the save, fills gameData from it and
        /// writes the file. save.version is left as it is, so ValidateGameData decides whether the
        /// next sync is forced.
        /// </summary>
        private void SetToLocalStaticData()
        {
            save.lastSavedTimestamp = staticLocalCache.lastUpdateTimestamp;
            save.content = staticLocalCache.baseGameData;
            
            if (gameData == null)
            {
                gameData = new GameData();
            }
            try
            {
                // PopulateObject fills the existing gameData in place. On a parse error the error
                // is logged and the write still happens.
                JsonConvert.PopulateObject(staticLocalCache.baseGameData, gameData);
            }
            catch (System.Exception err)
            {
                Debug.LogError("[GameDataManager] " + err.Message);
            }

            save.WriteToFile();

            // The cache asset is unloaded after its data has been copied.
            Resources.UnloadAsset(staticLocalCache);
            ValidateGameData();
            InitializeGameData();
            
        }

        /// <summary>
        /// onComplete runs only when the version matches. On a mismatch it is skipped, and
        /// syncForce makes the next sync download the data whatever the timestamp.
        /// </summary>
        private void ValidateGameData(System.Action onComplete = null)
        {
            if (save.version != requiredLocalSaveVersion)
            {
                // needs re feretch from server.
                syncForce = true;
                return;
            }

            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }

        /// <summary>
        /// gameData is replaced by the deserialized save content. If deserialization throws, the
        /// previous object, or a new empty one, is kept and still initialized.
        /// </summary>
        private void PostLoad()
        {
            if (gameData == null)
            {
                gameData = new GameData();
            }
            try
            {
                gameData = JsonConvert.DeserializeObject<GameData>(save.content);
            }
            catch (System.Exception err)
            {
                Debug.LogError("[GameDataManager] " + err.Message);
            }
            InitializeGameData();
        }

        /// <summary>
        /// Initializes (translates) every loaded event, once after each load.
        /// </summary>
        private void InitializeGameData()
        {
            // Events are gathered in the order impact questions, health successes, advices, game
            // successes, rdvs. A null list makes the List constructor or AddRange throw.
            List<GameDataEvent> events = new List<GameDataEvent>(gameData.impactMeasurementQuestions);
            events.AddRange(gameData.healthSuccesses);
            events.AddRange(gameData.advices);
            events.AddRange(gameData.gamesuccesses);
            events.AddRange(gameData.rdvs);
            events.ForEach(e => e.Initialize());
        }
        
        /// <summary>
        /// Serializes gameData into save.content. On an error the old content stays and is what
        /// gets written.
        /// </summary>
        private void PreSave()
        {
            try
            {
                save.content = JsonConvert.SerializeObject(gameData);
            }
            catch (System.Exception err)
            {
                Debug.LogError("[GameDataManager] " + err.Message);
            }
            Log("PreSave cache > save.content ");
        }

        /// <summary>
        /// Set by ValidateGameData on a version mismatch and cleared only after a forced download
        /// has been saved.
        /// </summary>
        private bool syncForce = false;

        private LangService lang;

        public void SyncGameData(System.Action onComplete, System.Action<float> onProgress)
        {
            // Stops only a sync still running; a running ThreadedEval goes on.
            StopSyncGameData();
            // The iterator is stored so that StopSyncGameData can stop it later.
            StartCoroutine(GetGameData_C = GetGameData_(onComplete, onProgress));
        }

        /// <summary>
        /// Stopping skips BreakAction. autoSave and isLoaded stay false, and GetGameData_C keeps
        /// the stopped iterator, until a later sync finishes.
        /// </summary>
        public void StopSyncGameData()
        {
            if (GetGameData_C != null)
            {
                StopCoroutine(GetGameData_C);
            }
        }



        /// <summary>
        /// Logs only when the game controller exists and the release type is DEV.
        /// </summary>
        private void Log(string str)
        {
            if (GameController.instance != null)
            {
                if (GameController.instance.gameSettings.releaseType == ReleaseType.DEV)
                {
                    Debug.Log("[GameDataManager] " + str);
                }
            }

        }
        #endregion Functions

        #region Coroutines

        private IEnumerator GetGameData_C;

        /// <summary>
        /// Cleared for the whole sync so that Update does not write the save while the sync is
        /// changing it.
        /// </summary>
        public bool autoSave = true;



        /// <summary>
        /// Downloads game data only when the server timestamp is newer than the local one or a sync
        /// is forced; every exit goes through BreakAction.
        /// </summary>
        private IEnumerator GetGameData_(System.Action onComplete, System.Action<float> onProgress)
        {
            // isLoaded is cleared so that BreakAction's DispatchGameDataLoaded fires again at the
            // end of this sync.
            autoSave = false;
            isLoaded = false;


            // The single exit for every outcome: clears the stored iterator, re-enables autosave,
            // reports progress 1, calls onComplete, then dispatches OnLoaded.
            System.Action<string> BreakAction = delegate (string reason)
            {
                Log("GetGameData_C broke : " + reason);
                GetGameData_C = null;
                autoSave = true;

                if (onProgress != null)
                {
                    onProgress.Invoke(1f);
                }

                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
                DispatchGameDataLoaded();
            };

            // SMOKITTEN and SMOKITTEN_B2B share id 1 and SMOKITTEN_PARK uses 2; any other game
            // type leaves 0.
            int appintid = 0;
            switch (GameController.instance.gameSettings.gameType)
            {
                case GameType.SMOKITTEN: appintid = 1; break;
                case GameType.SMOKITTEN_B2B: appintid = 1; break;
                case GameType.SMOKITTEN_PARK: appintid = 2; break;
            }


            // Each URL template from DataBaseWeblink is formatted with the app id as argument 0.
            string getDataUrl = DataBaseWeblink.returnValue(WWWAPIData.getData, true);
            getDataUrl = string.Format(getDataUrl, appintid.ToString());

            string dataTimestampUrl = DataBaseWeblink.returnValue(WWWAPIData.getLastChangedTimestamp, true);
            dataTimestampUrl = string.Format(dataTimestampUrl, appintid.ToString());


            Log("getTimestamp");
            WWW timestampw = new WWW(dataTimestampUrl);
            // Yielding the WWW object waits until the request completes.
            yield return timestampw;
            Log("Timestamp done");
            if (!string.IsNullOrEmpty(timestampw.error))
            {
                Log("Can't fetch timestamp");
                BreakAction("can't fetch timestamp");
                yield break;
            }

            long ts = -1;
            // ts stays -1 when the response text is empty or is not a valid long.
            bool tsParseSuccess = !string.IsNullOrEmpty(timestampw.text) && long.TryParse(timestampw.text, out ts);

            LocSyncResult locSyncResults = new LocSyncResult();
            // The 5-unit margin keeps a server timestamp within 5 of the local one from counting as
            // newer. Example: local 1000 gives 1005, so server 1006 triggers a download and 1005 does not.
            long localSaveTimestamp = save.lastSavedTimestamp + 5;
            // Becomes true only when the sync is forced or the server timestamp beats the local
            // one plus the margin. Without force, an unparsable timestamp ends the sync with no
            // download.
            bool timestampValid = false;
            if (!syncForce)
            {
                if (tsParseSuccess)
                {
                    Log("received timestamp : " + timestampw.text + " " + ts + " " + timestampw.url);
                    if (ts < localSaveTimestamp)
                    {
                        Log("local version is more recent " + ts + " < " + localSaveTimestamp);
                    }
                    else if (ts == localSaveTimestamp)
                    {
                        Log("local version same as online. " + ts + " = " + localSaveTimestamp);
                    }
                    else
                    {
                        Log("local version is less recent, will update" + ts + " > " + localSaveTimestamp);
                        timestampValid = true;
                    }
                }
                else
                {
                    Log("couldn't parse received timestamp : " + timestampw.text);
                }
            }
            else
            {
                Log(" sync force : ");
                timestampValid = true;
            }


            if (!timestampValid)
            {
                BreakAction("timestamp seems invalid");
                yield break;
            }


            Log("getData");

            WWW getDataWWW = new WWW(getDataUrl);

            // Passes the raw download progress, from 0 to 1, to onProgress on each frame until the
            // request is done.
            while (!getDataWWW.isDone)
            {
                if (onProgress != null)
                {
                    onProgress.Invoke(getDataWWW.progress);
                }

                yield return null;
            }
            Log("getData is done");
            if (!string.IsNullOrEmpty(getDataWWW.error))
            {
                BreakAction("getData www error");
                yield break;
            }

            if (onProgress != null)
            {
                // After the download, progress is set to 0.5. The localization sync that follows
                // receives onProgress and may report further values.
                onProgress.Invoke(0.5f);
            }


            lang = GameController.instance.services.GetService<LangService>(true);

            Log("Google sync");
            // Waits for the localization source sync; the callback stores its result in the holder
            // because the coroutine cannot receive it directly.
            yield return lang.ForceGoogleSyncOfSources((success) =>
           {
               Debug.Log("[GameDataManager] sources syncd with success = " + success);
               locSyncResults.success = success;
           }, onProgress);

            Log("Google sync test done.");

            if (onProgress != null)
            {
                onProgress.Invoke(1f);
            }

            // When the localization sync fails, the downloaded data is discarded and the save is
            // left untouched.
            if (!locSyncResults.success)
            {
                BreakAction("i2Loc sync not successful ... didn't update local game data as a result.");
                yield break;
            }
            else
            {
                Debug.Log("[GameDataManager] received data from '" + getDataWWW.url);
                // The previous timestamp and version are kept so that a failed write can restore
                // them.
                long lastSavedTimestamp = save.lastSavedTimestamp;
                int lastVersion = save.version;
                // The server timestamp is stored only when it parsed. A forced sync with an
                // unreadable timestamp keeps the old one.
                if (ts > -1 && tsParseSuccess)
                {
                    save.lastSavedTimestamp = ts;
                }
                save.version = GameDataManager.requiredLocalSaveVersion;
                save.content = getDataWWW.text;
                WriteSaveResult res = new WriteSaveResult();

                Log("try save file");

                yield return TryWriteSave(res);

                if (res.result)
                {
                    PostLoad();
                    // The force flag is used once the data is saved, so the following sync is
                    // timestamp-gated again; a failed forced sync stays forced.
                    syncForce = false;
                }
                else
                {
                    // Rolls back the timestamp and version so the next sync retries the download,
                    // as autosave, back on after BreakAction, writes the kept data; BreakAction runs
                    // before the thrown exception ends the coroutine.
                    save.lastSavedTimestamp = lastSavedTimestamp;
                    save.version = lastVersion;
                    BreakAction("couldn't write local save file");
                    throw new System.InvalidOperationException("COULDN'T WRITE LOCAL SAVE FILE.");
                }


                // The success path also ends through BreakAction, so callers see the same
                // completion sequence as on failures.
                BreakAction("Coroutine ended (full success).");
            }
        }

        /// <summary>
        /// Makes up to five write attempts, waiting 0.5 s after each failure. Five failures mean
        /// about 2.5 s of waiting before result stays false.
        /// </summary>
        private IEnumerator TryWriteSave(WriteSaveResult result)
        {
            for (int i = 0; i < 5; i++)
            {
                if (save.WriteToFile())
                {
                    result.result = true;
                    break;
                }
                else
                {
                    result.result = false;
                    yield return new WaitForSeconds(0.5f);
                }
            }
            yield break;
        }
        #endregion Coroutines



        /// <summary>
        /// Writes the save only when autosave is on and the save is dirty, serializing gameData
        /// first. A failed write is only logged.
        /// </summary>
        private void Update()
        {

            if (GameController.instance == null)
            {
                return;
            }

            if (!autoSave)
            {
                return;
            }

            if (save.isDirty)
            {
                PreSave();
                if (save.WriteToFile())
                {
                }
                else
                {
                    Log("unable to write save");
                }

                return;
            }
            else
            {
                return;
            }
        }
    }
}
