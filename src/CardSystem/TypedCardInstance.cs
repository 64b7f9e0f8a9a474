/*
 * Card instances keep only the definition ID. GetDefinition looks it up in CardDatabase on every
 * call and returns null if it is absent.
 */
using System;

namespace CardSystem
{
    [Serializable]
    public abstract class TypedCardInstance : CardInstance
    {
        public TypedCardInstance(CardDefinition definition)
        {
            m_definitionID = definition.ID;
        }

        protected string m_definitionID;

        public CardDefinition GetDefinition()
        {
            return CardDatabase.Instance.GetCardByID(m_definitionID);
        }
    }
}
