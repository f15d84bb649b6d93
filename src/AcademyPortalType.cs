/// <summary>
/// Member names are used as text: dialogue parses them and facts are named "MemberName_IsActive".
/// </summary>
public enum AcademyPortalType
{
    AcademyPortal,
    EndlessPortal,
    ClockworkPortal,
    HallowPortal,
    StartAreaPortal,
    ShroomIslePortal
}
