// Stand-in for the Shell32 and SHDocVw COM interop assemblies (Microsoft Shell Controls And
// Automation, Microsoft Internet Controls), which no registry serves and which dotnet can't
// generate off Windows. It holds only the types and members that NotifyIconWrapper names, as
// plain interfaces, so that the app compiles; nothing here talks to the Windows shell.

namespace Shell32
{
    /// <summary>An item of a shell folder view.</summary>
    public interface FolderItem
    {
        string Path { get; }
    }

    /// <summary>A collection of folder items.</summary>
    public interface FolderItems
    {
        int Count { get; }

        FolderItem Item(int index);
    }

    /// <summary>The view of an open shell folder.</summary>
    public interface ShellFolderView
    {
        FolderItem FocusedItem { get; }

        FolderItems SelectedItems();
    }
}

namespace SHDocVw
{
    /// <summary>An open shell browser window.</summary>
    public interface ShellBrowserWindow
    {
    }
}
