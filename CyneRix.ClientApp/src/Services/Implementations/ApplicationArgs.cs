/*
 * Positional record where only Delay and MaxAttempts are required; the prefixes default to empty
 * and both launch flags to false.
 */
namespace CyneRix.ClientApp.Services.Implementations;

internal record ApplicationArgs(int Delay, int MaxAttempts, string SilentNamePrefix = "",
    string UiNamePrefix = "", bool UseShell = false, bool UseCmd = false);
