using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// Holds the translations per language and the current language and country; the bundled
    /// translations come from Resources/Localization, a synced source replaces them.
    /// </summary>
    public class LangService
    {
        #region Variables
        public static LangService instance;

        public SignalDispatcher OnAnyLocalizationChange = new SignalDispatcher();
        public SignalDispatcher OnCountryChange = new SignalDispatcher();
        public SignalDispatcher OnLanguageChange = new SignalDispatcher();

        public string language = "en";
        public string country = "";

        /// <summary>
        /// Terms by language code, then by key.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> terms;
        #endregion Variables

        #region Functions
        public LangService()
        {
            instance = this;
            LocalSaveFile synced = SyncedSource();
            terms = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(synced.LoadFromFile() ? synced.content : Resources.Load<TextAsset>("Localization").text);
        }

        /// <summary>
        /// The last synced source, kept in the save folder so its terms outlive the session.
        /// </summary>
        private LocalSaveFile SyncedSource()
        {
            return new LocalSaveFile(SaveManager.saveGameFolder, "localization", SaveManager.ENCRYPT);
        }

        /// <summary>
        /// Takes a code such as "fr" or "fr-CA" and dispatches the signals of what changed.
        /// </summary>
        public void SetLanguage(string code)
        {
            string[] parts = code.Split('-');
            string newCountry = parts.Length > 1 ? parts[1] : "";
            bool languageChanged = parts[0] != language;
            bool countryChanged = newCountry != country;
            language = parts[0];
            country = newCountry;

            if (languageChanged)
            {
                OnLanguageChange.Dispatch(null);
            }
            if (countryChanged)
            {
                OnCountryChange.Dispatch(null);
            }
            if (languageChanged || countryChanged)
            {
                OnAnyLocalizationChange.Dispatch(null);
            }
        }

        public bool TryGetTerm(string key, out string term)
        {
            term = null;
            Dictionary<string, string> languageTerms;
            return key != null && terms.TryGetValue(language, out languageTerms) && languageTerms.TryGetValue(key, out term);
        }

        /// <summary>
        /// Downloads the localization source from the settings' URL and takes it when it parses;
        /// onDone gets false on a download or parse error, and the current terms stay.
        /// </summary>
        public IEnumerator ForceGoogleSyncOfSources(System.Action<bool> onDone, System.Action<float> onProgress)
        {
            WWW www = new WWW(GameController.instance.gameSettings.localizationSourceUrl);
            while (!www.isDone)
            {
                if (onProgress != null)
                {
                    onProgress.Invoke(www.progress);
                }
                yield return null;
            }

            bool success = string.IsNullOrEmpty(www.error);
            if (success)
            {
                try
                {
                    terms = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(www.text);
                    LocalSaveFile synced = SyncedSource();
                    synced.content = www.text;
                    synced.WriteToFile();
                }
                catch (System.Exception err)
                {
                    Debug.LogError("[LangService] can't read localization source: " + err.Message);
                    success = false;
                }
            }
            else
            {
                Debug.LogError("[LangService] can't download localization source: " + www.error);
            }

            onDone.Invoke(success);
        }
        #endregion Functions
    }
}
