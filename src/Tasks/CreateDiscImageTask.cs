using System;
using Obrabex.Sdx.DemLibrary.Packagers;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
	/// <summary>
	/// Builds the encrypted disc image with UDFPackager under a temp location. The packager is kept,
	/// with its image, until the caller disposes it after the burn.
	/// </summary>
	internal sealed class CreateDiscImageTask : CreateContainerTask
	{
		public UDFPackager Packager { get; private set; }

		protected override void RunTask()
		{
			Packager = new UDFPackager(Project, GetTempLocation(_progressPage, Project.Size), DemResolver);
			Packager.ReportProgress += packager_ReportProgress;
			Packager.LockedFile += packager_LockedFile;
			Packager.Create();
			if (Packager.Failed)
				throw Packager.Error ?? new Exception("The disc image could not be created");
		}
	}
}
