using System;
using TaskManagement;

namespace CardSystem
{
    /// <summary>
    /// Vehicle instantiation with state management, designed to inherit from for specific game cases.
    /// </summary>
    [Serializable]
    public class VehicleInstance
    {
        private EVehicleState m_state;
        private string PatrolDefID;
        private float m_maxHealth;
        //Current Health is Double to simulate multiplikations like: 50% * 19 item = 9.5, which is shown in the UI.
        //If you shrink the health by only using integers, you will destroy accurency level by level and that will result in different value the player sees and which is used.
        private float m_maxCurrentHealth = -1;
        private CarHealing m_carHealing;

        /// <summary>
        /// This constructor leaves current health at -1, max health at 0 and no definition ID.
        /// </summary>
        public VehicleInstance() { }
        public VehicleInstance(string patrolId)
        {
            PatrolDefID = patrolId;
            VehicleDef vehicleDef = GetDefinition();
            this.m_maxHealth = vehicleDef.GetStat(EVehicleStat.eHealth);
            this.m_maxCurrentHealth = m_maxHealth;
        }
        public float GetCurrentHealth()
        {
            return m_maxCurrentHealth;
        }
        public float GetMaxHealth()
        {
            return m_maxHealth;
        }

        /// <summary>
        /// Health is clamped to the maximum. Only reaching the maximum sets eOk, so partial healing
        /// leaves the state unchanged.
        /// </summary>
        public void AddHealth(int hpReg)
        {
            m_maxCurrentHealth += hpReg;
            if (m_maxCurrentHealth >= m_maxHealth)
            {
                m_maxCurrentHealth = m_maxHealth;
                m_state = EVehicleState.eOk;
            }
        }

        public void SetMaxCurrentHealth(float maxCurrentHealth, float maxHealth)
        {
            // Equal values mean full health, so nothing is stored and no healing task is started.
            if (maxCurrentHealth == maxHealth)
            {
                return;
            }
            
            m_maxHealth = maxHealth;
            m_maxCurrentHealth = maxCurrentHealth;
            //If something goes wrong with the storage reading, because the file is corrupt or the key is wrong, every patrol will be broken at once.
            //This should prevent that.
            if (m_maxCurrentHealth == 0.0f)
                m_state = EVehicleState.eWrecked;
            m_carHealing = new CarHealing();
            // The repair target is GameManager's selected patrol.
            m_carHealing.CarToRepair(GameManager.Instance.GetSelectedPatrol());
            //Start healing process.
            m_carHealing.StartTask();
        }

        public void CancelHealing()
        {
            TaskManager.InstanceDirect.CancelTask(m_carHealing);
        }

        public TimeManagement.TimeUnit GetTimeUntilRepaired()
        {
			float rHealthNeeded = GetMaxHealth() - GetCurrentHealth();

            // -1 means nothing to wait for: either no healing task exists or health is already
            // full.
            if (m_carHealing == null || rHealthNeeded == 0)
            	return new TimeManagement.TimeUnit(-1);

        	// The car is always healed to 100% (not 99%) and the following is not relevant on the display since it will round correctly. But if we need the vel. for fixing the bug that when upgrading a car the healing might get canceled, we need to check for this.
			rHealthNeeded -= 1;

			// Example: max 100 and current 90 give 10, then 9 after the subtraction above, and 4.5
			// while BstBankroll is active.
			if (EnhancerItemStateManager.Instance.IsActive(EEnhancerItemId.BstBankroll) == true)
				rHealthNeeded /= 2;

        	// Total wait is the remaining points times the per-point repair time, plus the time
        	// left until the running task's EndTime.
        	return new TimeManagement.TimeUnit(rHealthNeeded*m_carHealing.GetRepairTime())
				+ (m_carHealing.EndTime - TimeManagement.TimeMgr.InstanceDirect.CurrentTime);
        }


        public EVehicleState GetState()
        {
            return m_state;
        }
        public VehicleDef GetDefinition()
        {
            // The ID must resolve to a PatrolCardDef; otherwise patrolDef is null and the next
            // line throws.
            PatrolCardDef patrolDef = CardDatabase.Instance.GetCardByID(PatrolDefID) as PatrolCardDef;
            return patrolDef.PatrolVehicle;
        }

        /// <summary>
        /// Tries to repair the whole car health - if there are not enough T cards, the car will be repaired in steps
        /// </summary>
        public void TryToRepair()
        {
            if (GetCurrentHealth() >= GetMaxHealth())
            {
                return;
            }
            // Each T unit restores one health point, and the missing amount is truncated. For
            // example, 90.5 of 100 needs 9. With no T in stock nothing happens.
            int missingHealth = (int)(GetMaxHealth() - GetCurrentHealth());
            if (PlayerStatsManager.Instance.GetCurrencyAmount((int)ECurrencyType.eT) > 0)
            {
                if (PlayerStatsManager.Instance.GetCurrencyAmount((int)ECurrencyType.eT) < missingHealth)
                {
                    // there are not enough T cards in stock to fully repair the car
                    var currentStockAmount = (int)PlayerStatsManager.Instance.GetCurrencyAmount((int)ECurrencyType.eT);
                    // The whole stock is spent and the car gains only that much health. Saving
                    // follows at once in both branches.
                    PlayerStatsManager.Instance.AddCurrencyAmount((int)ECurrencyType.eT, -currentStockAmount);
                    AddHealth(currentStockAmount);
                    SaveDataManager.InstanceDirect.Save();
                }
                else
                {
                    // fully repair the car if there are enough T cards
                    PlayerStatsManager.Instance.AddCurrencyAmount((int)ECurrencyType.eT, -missingHealth);
                    AddHealth(missingHealth);
                    SaveDataManager.InstanceDirect.Save();
                }
            }
        }

        public static VehicleInstance Generate()
        {
            return new VehicleInstance();
        }
    }
}
