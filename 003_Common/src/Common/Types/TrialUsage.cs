/*
 * Summarises trial usage between a start date and an end date as total minutes and a session
 * count. Minutes is a double, so fractional minutes are kept.
 */
using System;

namespace Common.Types
{
    public class TrialUsage
    {
        public DateTime StartDate { get => _startDate; set => _startDate = value; }

        public DateTime EndDate { get => _endDate; set => _endDate = value; }

        public double TotalMinutes { get => _totalMinutes; set => _totalMinutes = value; }

        public int TotalSessions { get => _totalSessions; set => _totalSessions = value; }

        private DateTime _startDate;

        private DateTime _endDate;

        private double _totalMinutes;

        private int _totalSessions;
    }
}
