using System.Collections.Generic;

namespace Drarelin
{
    /// <summary>
    /// Calls its listeners in order of priority, the highest first.
    /// </summary>
    public class SignalDispatcher
    {
        #region Variables
        private List<KeyValuePair<System.Action, int>> listeners = new List<KeyValuePair<System.Action, int>>();
        #endregion Variables

        #region Functions
        /// <summary>
        /// A listener goes after those of the same or a higher priority.
        /// </summary>
        public void AddEventListener(System.Action listener, int priority)
        {
            int index = listeners.FindIndex(l => l.Value < priority);
            listeners.Insert(index < 0 ? listeners.Count : index, new KeyValuePair<System.Action, int>(listener, priority));
        }

        public void RemoveEventListener(System.Action listener)
        {
            listeners.RemoveAll(l => l.Key == listener);
        }

        /// <summary>
        /// Calls the listeners present when the dispatch starts; the data is not passed on.
        /// </summary>
        public void Dispatch(object data)
        {
            foreach (KeyValuePair<System.Action, int> listener in listeners.ToArray())
            {
                listener.Key.Invoke();
            }
        }
        #endregion Functions
    }
}
