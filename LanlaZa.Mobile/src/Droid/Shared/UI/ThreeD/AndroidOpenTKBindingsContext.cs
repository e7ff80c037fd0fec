/*
 * Supplies Silk.NET with OpenGL ES function addresses by calling eglGetProcAddress from the 64-bit
 * system EGL library and logging each lookup. The slot argument is ignored and Dispose has nothing
 * to release.
 */
using Silk.NET.Core.Contexts;
using System;
using System.Runtime.InteropServices;

namespace LanlaZa.Mobile.Droid.Shared.UI.ThreeD
{
  public class AndroidOpenTKBindingsContext : INativeContext
  {
    [DllImport("/system/lib64/libEGL.so", EntryPoint = "eglGetProcAddress")]
    public static extern IntPtr EglGetProcAddress(string procName);

    public IntPtr GetProcAddress(string procName)
    {
      var address = EglGetProcAddress(procName);
      Console.WriteLine($"GetProcAddress: {procName} -> {address}");
      return address;
    }

    public IntPtr GetProcAddress(string procName, int? slot)
    {
      return this.GetProcAddress(procName);
    }

    public bool TryGetProcAddress(string procName, out IntPtr address, int? slot)
    {
      address = this.GetProcAddress(procName, slot);
      // A zero address counts as a failed lookup.
      return address != IntPtr.Zero;
    }

    public void Dispose()
    {

    }
  }
}
