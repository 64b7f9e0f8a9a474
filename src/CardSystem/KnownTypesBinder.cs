/*
 * Resolves serialized type names to a fixed list of card, vehicle and reward types. Matching
 * ignores the assembly name and namespace, so only the short name has to match.
 */
using static Reward;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CardSystem
{
    /// <summary>
    /// Gives us some more backward compatibility when changing data structures.
    /// </summary>
    public class KnownTypesBinder : System.Runtime.Serialization.SerializationBinder
    {
        private List<Type> KnownTypes = new List<Type>()
        {
            typeof(CardDefinition),
            typeof(PatrolCardDef),
            typeof(VehicleDef),
            typeof(SkillCard),
            typeof(PrizeDef),
            typeof(RewardCandidate),
            typeof(DailyReward),
            typeof(ArrayList),
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Returns the first listed type whose short name equals typeName, or null if none
            // matches.
            return KnownTypes.Find(t => t.Name == typeName);
        }
    }
}
