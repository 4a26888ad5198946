/*
 * Displays a download link built from a URL, with a button that copies the URL to the clipboard.
 * Setting Url and loading the control both rebuild the link text, and clicking the link opens the
 * URL through the shell; both actions do nothing while the URL is null or empty.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

namespace Obrabex.Sdx.DemLibrary
{
  using System;

  internal partial class RecipientUrlControl : UserControl
  {
    private const string URL_DESCRIPTION = "Download from ";
    private string _url;

    public RecipientUrlControl()
    {
      InitializeComponent();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      UpdateLink();
    }

    [Browsable(true)]
    [Description("Set the URL that this control points to")]
    [Category("Data")]
    public string Url
    {
      get { return _url; }
      set
      {
        _url = value;
        UpdateLink();
      }
    }

    private void UpdateLink()
    {
      DownloadLink.Text = string.Format("{0}{1}", URL_DESCRIPTION, _url);
      // Only the part after the prefix is clickable. For a 20-character URL the text is 34
      // characters long, so the area starts at 14 and has length 20. A null URL gives an area of
      // length 0.
      DownloadLink.LinkArea = new LinkArea(URL_DESCRIPTION.Length, DownloadLink.Text.Length - URL_DESCRIPTION.Length);
    }

    private void CopyLinkButton_Click(object sender, EventArgs e)
    {
      if (!string.IsNullOrEmpty(_url))
      {
        Clipboard.SetText(_url);
      }
    }

    private void DownloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (!string.IsNullOrEmpty(_url))
      {
        try
        {
          // Process.Start hands the URL to the shell's default handler, and a Win32Exception from
          // it is only traced.
          Process.Start(_url);
        }
        catch (Win32Exception ex)
        {
          // No url registered in the web browser, write to trace
          Trace.Write(ex.Message);
        }
      }
    }
  }
}
