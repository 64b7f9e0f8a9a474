using System;

namespace CardSystem
{
    /// <summary>
    /// Another attempt to use versioning to handle changes to the subclasses minimally invasive.
    /// </summary>
    [Serializable]
    public class Patrol : TypedCardInstance
    {
        public delegate void OnFusionSucceeded(Patrol p);

        /// <summary>
        /// Each new patrol gets a fresh Guid and a local ownership time. Its vehicle is built from
        /// the same definition ID, so it starts at the definition's full health.
        /// </summary>
        public Patrol(PatrolCardDef definition) : base(definition)
        {
            ID = Guid.NewGuid();
            OwnedSince = DateTime.Now;
            //Create the VehicleInstance with keeping the whole definition.
            PatrolVehicleInstance = new VehicleInstance(definition.ID);
        }

        #region Properties
        public Guid ID { get; private set; }
        public VehicleInstance PatrolVehicleInstance;
        public DateTime OwnedSince { get; private set; }
        /// <summary>
        /// Every constructed patrol starts flagged as new.
        /// </summary>
        public bool IsNew = true;
        #endregion

        public string GetName()
        {
            return ((PatrolCardDef)GetDefinition()).PatrolVehicle.GetName();
        }

        /// <summary>
        /// Only eOk counts as ready, so a damaged but not wrecked vehicle is neither ready nor out
        /// of commission.
        /// </summary>
        public bool IsReadyForDuty()
        {
            return this.PatrolVehicleInstance.GetState() == EVehicleState.eOk;
        }

        public bool IsOutOfCommission()
        {
            return this.PatrolVehicleInstance.GetState() == EVehicleState.eWrecked;
        }

        // Some actions to perform when a patrol is discarded from the roster
        public void OnDiscard()
        {

        }
    }
}
