using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.Mail;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
	/// <summary>
	/// The recipients and subject of a message that was sent.
	/// </summary>
	internal class DEMMailSentEventArgs : EventArgs
	{
		public DEMMailSentEventArgs(IEnumerable<MediaRecipient> recipients, string subject)
		{
			Recipients = recipients;
			Subject = subject;
		}

		public IEnumerable<MediaRecipient> Recipients { get; private set; }

		public string Subject { get; private set; }
	}

	/// <summary>
	/// Opens a new message in the e-mail client with the container attached and the recipients,
	/// Bcc, subject and bodies set. Created tells that it was opened; Sent is raised when it is sent.
	/// </summary>
	internal sealed class SendEmailMessageTask : TaskElement
	{
		private readonly ProgressPage _progressPage = new ProgressPage();

		public SendEmailMessageTask()
		{
			Page = _progressPage;
			_progressPage.ProgressBarStyle = ProgressBarStyle.Marquee;
			_progressPage.Information = "Opening a new mail message...";
		}

		public event EventHandler<DEMMailSentEventArgs> Sent;

		public string ContainerPath { get; set; }
		public MediaId MediaId { get; set; }
		public MediaRecipient[] Recipients { get; set; }
		public string HtmlBody { get; set; }
		public string PlainBody { get; set; }
		public string Bcc { get; set; }
		public string Subject { get; set; }
		public bool Created { get; private set; }

		protected override void RunTask()
		{
			using (var message = new MailMessage { Subject = Subject, Body = PlainBody })
			{
				// Only plain addresses can be mailed; the wildcards only say who may open the package.
				var recipients = new MediaRecipients();
				recipients.AddRange(Recipients);
				foreach (var address in recipients.GetPlainEmailList())
					message.To.Add(address);
				if (Bcc != null)
					message.Bcc.Add(Bcc);
				message.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(HtmlBody ?? string.Empty, null, "text/html"));
				message.Headers.Add("X-Obrabex-MediaId", MediaId.MediaGuid.ToString());
				message.Attachments.Add(new Attachment(ContainerPath));

				MailClient.Send(message);
				Created = true;

				if (Sent != null)
					Sent(this, new DEMMailSentEventArgs(Recipients, message.Subject));
			}
		}
	}
}
