/*
 * A 105×21 user control that holds one button filling it with zero margins; callers reach the
 * button and the ID through the public fields.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SNSButton
{
	/// <summary>
	/// 资源浏览框的标签按钮: 显示对方IP或搜索关键词, ID与资源浏览框对应
	/// </summary>
	public class SButton : UserControl
	{
		public Button button;
		public int ID;

		public SButton()
		{
			button=new Button();
			button.Dock=DockStyle.Fill;
			button.Font=new Font("宋体",8F);   //21像素高的按钮放得下的字号
			button.Margin=new Padding(0);
			this.Margin=new Padding(0);
			this.Size=new Size(105,21);
			this.Controls.Add(button);
		}
	}
}
