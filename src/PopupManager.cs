namespace Drarelin
{
    /// <summary>
    /// Knows whether a popup is open over the game.
    /// </summary>
    public class PopupManager
    {
        #region Variables
        public bool hasActivePopup;
        #endregion Variables
    }
}
