// Stand-in for the client's copy progress window: a plain form with a label and a progress bar.
using System.Windows.Forms;

namespace Connectivity.Library.Client.ContentCenter.Browse
{
	public class CopyToProgressBarForm : Form
	{
		private readonly Label m_label = new Label { Dock = DockStyle.Top };
		private readonly ProgressBar m_progressBar = new ProgressBar { Dock = DockStyle.Bottom };

		public CopyToProgressBarForm()
		{
			Width = 400;
			Height = 100;
			Controls.Add(m_label);
			Controls.Add(m_progressBar);
		}

		/// <summary>
		/// The callers do not know the total in advance, so the bar wraps around at its maximum.
		/// </summary>
		public void SetProgress(string text, int position)
		{
			m_label.Text = text;
			m_progressBar.Value = position % (m_progressBar.Maximum + 1);
			Refresh();
		}

		public void CloseForm()
		{
			Close();
		}
	}
}
