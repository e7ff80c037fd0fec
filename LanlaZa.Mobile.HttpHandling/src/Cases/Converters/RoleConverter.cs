/*
 * Turns role names sent by the service into the ActorRole enum.
 */
namespace LanlaZa.Mobile.HttpHandling.Cases.Converters
{
    public static class RoleConverter
    {
        public static DataStructures.Case.ActorRole GetRoleFromString(string role)
        {
            // Matching is exact and case-sensitive, so a name such as "doctor", an unknown role or
            // null all give Neutral.
            switch (role)
            {
                case "Scanner":
                    return DataStructures.Case.ActorRole.Scanner;
                case "Designer":
                    return DataStructures.Case.ActorRole.Designer;
                case "Doctor":
                    return DataStructures.Case.ActorRole.Doctor;
                case "Manufacturer":
                    return DataStructures.Case.ActorRole.Manufacturer;
                case "Viewer":
                    return DataStructures.Case.ActorRole.Viewer;
                default:
                    return DataStructures.Case.ActorRole.Neutral;
            }
        }
    }
}
