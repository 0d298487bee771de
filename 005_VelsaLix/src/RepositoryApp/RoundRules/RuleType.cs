/*
 * Three serializable rounding rules, Math, Up and Down, numbered 0 to 2.
 */
using System;

namespace RepositoryApp.RoundRules
{
    [Serializable]
    public enum RuleType
    {
        Math = 0,
        Up = 1,
        Down = 2
    }
}
