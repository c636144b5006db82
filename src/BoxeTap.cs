using HedgehogTeam.EasyTouch;

namespace Drarelin
{
    /// <summary>
    /// A finger (or a fake mouse tap) held on one side of the boxing screen.
    /// </summary>
    public class BoxeTap
    {
        #region Variables
        public Gesture gesture;
        public float time;
        public int fingerId = -1;
        public FrappeType frappe = FrappeType.NONE;
        public bool fakeMouseTap;
        #endregion Variables
    }
}
