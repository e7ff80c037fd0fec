/*
 * Immutable description of a user, with an id, a full name and clinic and lab flags, which each
 * case fetcher here takes in its constructor.
 */
namespace LanlaZa.Mobile.HttpHandling.Cases.Dto
{
    public readonly struct UserInfo
    {
        public string UserId { get; }
        public string FullName { get; }
        public bool IsClinic { get; }
        public bool IsLab { get; }

        public UserInfo(string userId, string fullName, bool isClinic, bool isLab)
        {
            UserId = userId;
            FullName = fullName;
            IsClinic = isClinic;
            IsLab = isLab;
        }
    }
}
