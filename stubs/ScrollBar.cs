// Stand-in for the scroll bar constants of the Visual Studio text manager interop (Win32's SB_HORZ and SB_VERT),
// which Project.cs reads and which the interop served today no longer holds.
namespace Microsoft.VisualStudio.TextManager.Interop
{
    public enum SB
    {
        SB_HORZ = 0,
        SB_VERT = 1
    }
}
