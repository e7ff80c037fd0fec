/*
 * Reads and writes the app's default shared preferences through extension methods on Context. Each
 * write opens its own editor and ends with Apply, which updates memory at once and writes to disk
 * in the background. Reads return a fixed fallback when a key is absent.
 */
using Android.Content;
using AndroidX.Preference;

namespace LanlaZa.Mobile.Droid.Shared.Storage;

public static class SharedPreferences
{
    public static void ClearPrefs(this Context context)
    {
        var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
        // Removes every key in the default preferences, not only the keys written through these
        // helpers.
        editor.Clear();
        editor.Apply();
    }
    
    public static void Save(this Context context, string key, long value)
    {
        var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
        editor.PutLong(key, value);
        editor.Apply();
    }
    
    public static void Save(this Context context, string key, bool value)
    {
        var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
        editor.PutBoolean(key, value);
        editor.Apply();
    }
    
    public static void Save(this Context context, string key, string value)
    {
        var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
        editor.PutString(key, value);
        editor.Apply();
    }
    public static long GetLong(this Context context, string key)
    {
        // A missing key returns int.MinValue (-2147483648) widened to long. A stored value equal
        // to it looks the same as a missing key.
        return PreferenceManager.GetDefaultSharedPreferences(context).GetLong(key, int.MinValue);
    }
    
    public static string? GetString(this Context context, string key)
    {
        return PreferenceManager.GetDefaultSharedPreferences(context).GetString(key, null);
    }
    
    public static bool GetBool(this Context context, string key)
    {
        // A missing key and a stored false both return false.
        return PreferenceManager.GetDefaultSharedPreferences(context).GetBoolean(key, false);
    }
}
