using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CardSystem
{
    public class GatchaGroupCandidate
    {
        public GatchaGroup[] PossibleGroups = new GatchaGroup[] { };
        public float Probability;
    }

    public class GatchaBucket
    {
        public GatchaGroupCandidate[] BucketContent = new GatchaGroupCandidate[] { };
        private System.Random rand = new System.Random();

        public bool IsBucketCorrect()
        {
            double sum = 0.0;
            foreach(var bucketCont in BucketContent)
            {
                sum += bucketCont.Probability;
            }
            // Rounding to three decimals absorbs float drift, so 0.3333 + 0.3333 + 0.3334 still
            // counts as exactly 1.0.
            return Math.Round(sum, 3) == 1.0;
        }

        public CardDefinition[] GetCards(int amount = 1)
        {
            // Validation runs on every call, so a misconfigured bucket throws before any card is
            // drawn.
            if (!IsBucketCorrect())
            {
                throw new Exception("The Bucket you are trying to instantiate is not correctly configured. Check the sum of Probabilities!!!");
            }
            // Ascending order puts the least likely candidates first in the cumulative intervals.
            // For example, 0.1 and 0.9 give [0, 0.1] and (0.1, 1.0].
            var sortedList = BucketContent.OrderBy(c => c.Probability).ToList();
            //Create CardDefinition array with size amount.
            CardDefinition[] result = new CardDefinition[amount];
            //Instantiate the items and save them into the result.
            for(int i = 0; i < amount; ++i)
            {
                result[i] = SampleCardFromBucket(sortedList);
            }

            return result;
        }

        /// <summary>
        /// A candidate is chosen by cumulative probability, then a group and a card are picked
        /// uniformly within it. Returns null if the draw lies past every running sum.
        /// </summary>
        private CardDefinition SampleCardFromBucket(List<GatchaGroupCandidate> sortedList)
        {
            //Generate random number between (0..1)
            var rng = (float)rand.NextDouble();
            //Define start of interval which represents the beginn of the current item.
            var min = 0.0f;
            //Find the item.
            foreach (var item in sortedList)
            {
                min += item.Probability;
                if (rng <= min)
                {
                    //Get one of the possible Groups in GatchaGroups
                    var groupIndex = rand.Next(item.PossibleGroups.Length);
                    // An empty PossibleGroups array makes this index throw, because Next(0)
                    // returns 0.
                    var gatchaGroup = item.PossibleGroups[groupIndex];
                    //Get one of the gatcha cards :-)
                    var cardIndex = rand.Next(gatchaGroup.CardsList.Length);
                    // An empty CardsList throws here for the same reason.
                    return gatchaGroup.CardsList[cardIndex];
                }
            }
            
            return null;
        }
    }

    public class GatchaGroup
    {
        //Key is gatchaCards -> the computer draws these gatcha cards with a certain probability.
        public CardDefinition[] CardsList = new CardDefinition[] { };
    }
}
