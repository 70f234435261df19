/*
 * Names three condition kinds; each value is the matching canonical function name followed by
 * "Condition".
 */
namespace Devart.Common.Entity
{
    internal static class ConditionNames
    {
        public const string ContainsCondition = "ContainsCondition";
        public const string EndsWithCondition = "EndsWithCondition";
        public const string StartsWithCondition = "StartsWithCondition";
    }
}
