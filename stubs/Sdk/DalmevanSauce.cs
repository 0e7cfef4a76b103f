// Plain stand-in for the publisher's DalmevanSauce SDK: the player's A/B cohort comes from the environment
// variable POTTERY_COHORT ("" when unset).
using System;

public static class DalmevanSauce
{
    public static string GetPlayerCohort() => Environment.GetEnvironmentVariable("POTTERY_COHORT") ?? "";
}

namespace Dalmevan.Sauce
{
    public enum DalmevanLogLevel { DEBUG }
}
