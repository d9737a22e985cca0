/*
 * Declares a struct that groups three flags with an integer, and two interfaces for types that
 * expose an integer Id or creation and update timestamps.
 */
using System;
using Common.Models;

namespace Common.Types
{
    public struct FlagSet
    {
        public bool FirstFlag;
        public bool SecondFlag;
        public bool ThirdFlag;
        public int Value;
    }


    public interface IIdentifiable
    {
        int Id { get; set; }
    }

    public interface ITimestamped
    {
        DateTime CreatedAt { get; set; }
        DateTime UpdatedAt { get; set; }
    }
}
