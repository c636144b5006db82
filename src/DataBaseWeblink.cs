namespace Drarelin
{
    /// <summary>
    /// The data server's addresses; "{0}" stands for the app id.
    /// </summary>
    public static class DataBaseWeblink
    {
        #region Functions
        /// <summary>
        /// The full URL on the settings' base URL when withBaseUrl, else the path on the server.
        /// </summary>
        public static string returnValue(WWWAPIData api, bool withBaseUrl)
        {
            string path = "";
            switch (api)
            {
                case WWWAPIData.getData: path = "gamedata_{0}.json"; break;
                case WWWAPIData.getLastChangedTimestamp: path = "timestamp_{0}.txt"; break;
            }

            return withBaseUrl ? GameController.instance.gameSettings.dataServerUrl + path : path;
        }
        #endregion Functions
    }
}
