namespace Drarelin
{
    /// <summary>
    /// The boxing activity's coins and multiplier.
    /// </summary>
    public class BoxeService : ActivityService
    {
        #region Functions
        public BoxeService() : base(ActivityName.BOXE)
        {
        }
        #endregion Functions
    }
}
