using System.Collections.Generic;
using System.Threading;
using Drarelin;
using NCalc;
using UnityEngine;

namespace SmokittenThreading
{
    /// <summary>
    /// Computes the queued events' conditions on a background thread (with NCalc, as the
    /// expression package mXparser is not available).
    /// </summary>
    public class MxparserThread
    {
        #region Variables
        private static MxparserThread _instance;

        public static MxparserThread Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MxparserThread();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 1 when idle, 0 while an evaluation runs.
        /// </summary>
        public static int EvaluationDone = 1;

        /// <summary>
        /// Number of events evaluated by the running or last evaluation.
        /// </summary>
        public static int evalProgress = 0;

        private List<GameDataEvent> events = new List<GameDataEvent>();
        #endregion Variables

        #region Functions
        public void ClearExpressions()
        {
            events.Clear();
        }

        public void AddGameDataEvent(GameDataEvent gameDataEvent)
        {
            events.Add(gameDataEvent);
        }

        public void RunEvaluation()
        {
            EvaluationDone = 0;
            evalProgress = 0;
            new Thread(Evaluate) { IsBackground = true }.Start();
        }

        private void Evaluate()
        {
            foreach (GameDataEvent gameDataEvent in events)
            {
                gameDataEvent.conditionResult = Evaluate(gameDataEvent);
                Interlocked.Increment(ref evalProgress);
            }
            Interlocked.Exchange(ref EvaluationDone, 1);
        }

        /// <summary>
        /// The condition with the event's copied arguments; a non-zero number counts as true, and
        /// an expression that fails gives false.
        /// </summary>
        private static bool Evaluate(GameDataEvent gameDataEvent)
        {
            try
            {
                Expression expression = new Expression(gameDataEvent.conditionExpr);
                foreach (KeyValuePair<string, double> argument in gameDataEvent.argumentValues)
                {
                    expression.Parameters[argument.Key] = argument.Value;
                }
                return System.Convert.ToBoolean(expression.Evaluate());
            }
            catch (System.Exception err)
            {
                Debug.LogError("[MxparserThread] can't evaluate event " + gameDataEvent.id + " '" + gameDataEvent.conditionExpr + "': " + err.Message);
                return false;
            }
        }
        #endregion Functions
    }
}
