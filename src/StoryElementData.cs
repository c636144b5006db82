/*
 * A story event whose translated message becomes its conversation text. conversationObject holds a
 * conversation object that is kept out of JSON. Warnings are logged when it is read while unset or
 * assigned null.
 */
#pragma warning disable 169
#pragma warning disable 649
#pragma warning disable 108
#pragma warning disable 114

using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Drarelin
{
    [System.Serializable]
    public class StoryElementData : GameDataEvent
    {
        public string conversation;

        /// <summary>
        /// JsonIgnore keeps this object out of the JSON data; it has to be assigned at runtime.
        /// </summary>
        [JsonIgnore]
        public SConversationObject conversationObject
        {
            get
            {
                if (_conv == null)
                {
                    UnityEngine.Debug.LogWarning("StoryElementData null Conversation : " + this.id);
                }
                return _conv;
            }   
            set
            {
                if ( value == null)
                {
                    UnityEngine.Debug.LogWarning("StoryElementData why set conversationObject to null??");
                }
                _conv = value;
            }
        }

        private SConversationObject _conv;


        public override void Translate()
        {
            base.Translate();
            // Copies the message as left by base.Translate into conversation.
            conversation = message;
        }

        public override string ToString()
        {
            return "[StoryElementData] " + id + " " + idGSheet + " " + conditionExpr;
        }
    }
}
