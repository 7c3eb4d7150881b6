// Stand-in for IP收集器.exe, the separate area collector that the menu 添加局域 of SNShare starts
// and that the project does not hold. It takes a province, a start and an end address and a
// name, and appends the line "start/end/name" to IP分布\<province>.txt in the working folder,
// which is the line the main window's province box reads. It ships no address ranges.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace IPCollector
{
	public class IPCollector : Form
	{
		private ComboBox province=new ComboBox();
		private TextBox startIP=new TextBox();
		private TextBox endIP=new TextBox();
		private TextBox areaName=new TextBox();
		private Button save=new Button();

		public IPCollector()
		{
			province.Items.AddRange("高校 北京 上海 广东 海南 黑龙江 辽宁 吉林 河北 天津 山东 山西 内蒙古 河南 江苏 浙江 安微 湖北 湖南 宁夏 江西 陕西 福建 甘肃 重庆 香港 台湾 四川 贵州 澳门 新疆 西藏 云南 广西".Split(' '));
			province.DropDownStyle=ComboBoxStyle.DropDownList;
			province.SelectedIndex=0;
			Control[] row={new Label(),province,new Label(),startIP,new Label(),endIP,new Label(),areaName,save};
			string[] text={"省份:","","起始IP:","","结束IP:","","局域名称:","","保存"};
			for(int i=0;i<row.Length;i++)
			{
				if(text[i]!="")
					row[i].Text=text[i];
				row[i].Location=new Point(12+(i%2)*80,12+(i/2)*28);
				row[i].Size=new Size(i%2==0&&i<8?76:150,23);
				Controls.Add(row[i]);
			}
			save.Click+=new EventHandler(save_Click);
			ClientSize=new Size(250,150);
			Text="IP收集器";
		}

		private void save_Click(object sender,EventArgs e)
		{
			if(startIP.Text.Trim()==""||endIP.Text.Trim()==""||areaName.Text.Trim()=="")
				return;
			Directory.CreateDirectory("IP分布");
			File.AppendAllText(Path.Combine("IP分布",province.Text+".txt"),startIP.Text.Trim()+'/'+endIP.Text.Trim()+'/'+areaName.Text.Trim()+Environment.NewLine);
			MessageBox.Show("已保存: "+areaName.Text.Trim());
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new IPCollector());
		}
	}
}
