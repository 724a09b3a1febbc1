/*
 * Outcome of a validation, with a version mismatch kept apart from errors.
 */
namespace InGame
{
    public enum ValidateResultType
    {
        Success = 0,
        Error = 1,
        VersionDifference = 2,
    }
}
