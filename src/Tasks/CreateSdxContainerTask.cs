using Obrabex.Sdx.DemLibrary.Packagers;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
	/// <summary>
	/// Builds the package file with SDXPackager. A file that cannot be read is put to the user in
	/// PackageErrorForm; a failure of the packager is thrown on, so that Error holds it.
	/// </summary>
	internal sealed class CreateSdxContainerTask : CreateContainerTask
	{
		protected override void RunTask()
		{
			using (var packager = new SDXPackager(Project, DemResolver))
			{
				packager.ReportProgress += packager_ReportProgress;
				packager.CreateError += packager_CreateError;
				packager.Create();
			}
		}

		void packager_CreateError(object sender, ContainerCreateCancelEventArgs e)
		{
			_progressPage.InvokeOnUIThread(new PackageErrorForm(e));
		}
	}
}
