using System;

namespace Common.Models
{
    public class PercentageEventArgs : EventArgs
    {
        private double percentage;
        public double Percentage
        {
            set => this.percentage = value;
            get => this.percentage;
        }
    }
}
