using System.Collections;
using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// Root of the scene: creates the services and the game data manager, loads the player's profile
    /// and starts the game data sync.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        #region Variables
        public static GameController instance;

        public GameSettings gameSettings;
        public ServiceContainer services;
        public ScheduleService scheduleService;
        public UIManager uiManager;
        public AudioManager audioManager;

        public Shader shaderActivityBase;
        public Shader shaderActivitySaturated;

        public bool freezGame;

        public SignalDispatcher OnProfileReady;

        /// <summary>
        /// The player's profile: its content is the start of the quitting program.
        /// </summary>
        public LocalSaveFile profile;
        #endregion Variables

        #region Functions
        private void Awake()
        {
            instance = this;
            gameSettings = Resources.Load<GameSettings>("GameSettings");
            OnProfileReady = new SignalDispatcher();
            services = new ServiceContainer();
            services.GetService<LangService>(true);
            scheduleService = services.GetService<ScheduleService>(true);
            uiManager = new UIManager();
            audioManager = new AudioManager();
            GameDataManager.Create();
        }

        private void Start()
        {
            GameDataManager.instance.START();
            LoadProfile();
            StartCoroutine(ProfileReady());
        }

        /// <summary>
        /// On a first run the program starts now and the profile is saved.
        /// </summary>
        public void LoadProfile()
        {
            profile = new LocalSaveFile(SaveManager.saveGameFolder, "profile", SaveManager.ENCRYPT);
            System.DateTime start;
            if (!profile.LoadFromFile() || !System.DateTime.TryParse(profile.content, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out start))
            {
                start = System.DateTime.Now;
                profile.content = start.ToString("o");
                profile.WriteToFile();
            }
            scheduleService.programStart = start;
        }

        /// <summary>
        /// Waits a frame so every object of the scene has started and listens before the profile is
        /// announced.
        /// </summary>
        private IEnumerator ProfileReady()
        {
            yield return null;
            OnProfileReady.Dispatch(null);
            GameDataManager.instance.SyncGameData(null, null);
        }
        #endregion Functions
    }
}
