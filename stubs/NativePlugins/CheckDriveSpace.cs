// Stand-in for the native free-disk-space plug-in (CheckDriveSpace): answers from the drive that holds the path, as the device would.
using System.IO;

public class CheckDriveSpace
{
	public static double getAvailableSpaceInBytes(string path)
	{
		string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
		DriveInfo best = null;
		foreach (DriveInfo drive in DriveInfo.GetDrives())
		{
			if (!drive.IsReady || !full.StartsWith(drive.RootDirectory.FullName))
				continue;
			if (best == null || drive.RootDirectory.FullName.Length > best.RootDirectory.FullName.Length)
				best = drive;
		}
		return best == null ? 0.0 : best.AvailableFreeSpace;
	}
}
