/*
 * Groups a user id and a machine id with each one's trial start time and the subscription. Both
 * start times default to DateTime.MinValue, and the subscription stays null until set.
 */
using System;

namespace Common.Types
{
    public class TrialInformation
    {
        public int UserId { get => _userId; set => _userId = value; }

        public DateTime UserTrialStartedAt { get => _userTrialStartedAt; set => _userTrialStartedAt = value; }

        public string MachineId { get => _machineId; set => _machineId = value; }

        public DateTime ComputerTrialStartedAt { get => _computerTrialStartedAt; set => _computerTrialStartedAt = value; }

        public Subscription Subscription { get => _subscription; set => _subscription = value; }

        private int _userId;

        private DateTime _userTrialStartedAt = DateTime.MinValue;

        /// <summary>
        /// This initializer runs a.h.놆() for every new instance, before the constructor body.
        /// </summary>
        private string _machineId = a.h.놆();

        private DateTime _computerTrialStartedAt = DateTime.MinValue;

        private Subscription _subscription;

        public TrialInformation()
        {
        }
    }
}
