/*
 * Identification states of an item; IndiectlyKnown shares value 2 with IndirectlyIdentified.
 */
namespace BrateVo.DotRike
{
    public enum ItemIdentificationState
    {
        Identified = 0,
        Unidentified = 1,
        IndirectlyIdentified = 2,
        NotIdentified = 3,
        UserUnidentified = 4,
        DirectlyTaken = 5,
        IndiectlyKnown = IndirectlyIdentified,
    }
}
