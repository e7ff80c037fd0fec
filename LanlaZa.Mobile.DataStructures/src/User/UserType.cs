namespace LanlaZa.Mobile.DataStructures.User
{
    /// <summary>
    /// Undefined (0) until the user's company roles are known.
    /// </summary>
    public enum UserType
    {
        Undefined,
        Patient,
        Clinic,
        Lab,
        ClinicAndLab,
        Doctor
    }
}
