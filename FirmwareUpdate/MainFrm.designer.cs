using Sunny.UI;

namespace FirmwareUpdate
{
    partial class MainFrm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrm));
            this.settingCbg = new Sunny.UI.UICheckBoxGroup();
            this.resetBtn = new Sunny.UI.UISymbolButton();
            this.okBtn = new Sunny.UI.UISymbolButton();
            this.autoSearchBtn = new Sunny.UI.UIRadioButton();
            this.Selectedrbt = new Sunny.UI.UIRadioButton();
            this.packCmb = new Sunny.UI.UIComboBox();
            this.ulbPacknum = new Sunny.UI.UILabel();
            this.stopBitCmb = new Sunny.UI.UIComboBox();
            this.ulbStopbits = new Sunny.UI.UILabel();
            this.dataBitCmb = new Sunny.UI.UIComboBox();
            this.ulbDatabits = new Sunny.UI.UILabel();
            this.parityCmb = new Sunny.UI.UIComboBox();
            this.ulbParity = new Sunny.UI.UILabel();
            this.baudrateCmb = new Sunny.UI.UIComboBox();
            this.ulbBaudrate = new Sunny.UI.UILabel();
            this.PortCmb = new Sunny.UI.UIComboBox();
            this.ulbPort = new Sunny.UI.UILabel();
            this.ugbProgram = new Sunny.UI.UIGroupBox();
            this.prbDownload = new Sunny.UI.UIProcessBar();
            this.downLoadBtn = new Sunny.UI.UISymbolButton();
            this.browseBtn = new Sunny.UI.UISymbolButton();
            this.txtFilePath = new Sunny.UI.UITextBox();
            this.ulbChoosefile = new Sunny.UI.UILabel();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.settingCbg.SuspendLayout();
            this.ugbProgram.SuspendLayout();
            this.SuspendLayout();
            // 
            // settingCbg
            // 
            this.settingCbg.Controls.Add(this.resetBtn);
            this.settingCbg.Controls.Add(this.okBtn);
            this.settingCbg.Controls.Add(this.autoSearchBtn);
            this.settingCbg.Controls.Add(this.Selectedrbt);
            this.settingCbg.Controls.Add(this.packCmb);
            this.settingCbg.Controls.Add(this.ulbPacknum);
            this.settingCbg.Controls.Add(this.stopBitCmb);
            this.settingCbg.Controls.Add(this.ulbStopbits);
            this.settingCbg.Controls.Add(this.dataBitCmb);
            this.settingCbg.Controls.Add(this.ulbDatabits);
            this.settingCbg.Controls.Add(this.parityCmb);
            this.settingCbg.Controls.Add(this.ulbParity);
            this.settingCbg.Controls.Add(this.baudrateCmb);
            this.settingCbg.Controls.Add(this.ulbBaudrate);
            this.settingCbg.Controls.Add(this.PortCmb);
            this.settingCbg.Controls.Add(this.ulbPort);
            this.settingCbg.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.settingCbg.Location = new System.Drawing.Point(13, 14);
            this.settingCbg.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.settingCbg.MinimumSize = new System.Drawing.Size(1, 1);
            this.settingCbg.Name = "settingCbg";
            this.settingCbg.Padding = new System.Windows.Forms.Padding(0, 32, 0, 0);
            this.settingCbg.SelectedIndexes = ((System.Collections.Generic.List<int>)(resources.GetObject("settingCbg.SelectedIndexes")));
            this.settingCbg.Size = new System.Drawing.Size(593, 243);
            this.settingCbg.TabIndex = 0;
            this.settingCbg.Text = "设置";
            // 
            // resetBtn
            // 
            this.resetBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.resetBtn.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(140)))), ((int)(((byte)(140)))));
            this.resetBtn.FillHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(160)))), ((int)(((byte)(165)))));
            this.resetBtn.FillPressColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(123)))), ((int)(((byte)(129)))));
            this.resetBtn.FillSelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(123)))), ((int)(((byte)(129)))));
            this.resetBtn.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.resetBtn.Location = new System.Drawing.Point(459, 190);
            this.resetBtn.MinimumSize = new System.Drawing.Size(1, 1);
            this.resetBtn.Name = "resetBtn";
            this.resetBtn.RectColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(140)))), ((int)(((byte)(140)))));
            this.resetBtn.RectHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(160)))), ((int)(((byte)(165)))));
            this.resetBtn.RectPressColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(123)))), ((int)(((byte)(129)))));
            this.resetBtn.RectSelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(123)))), ((int)(((byte)(129)))));
            this.resetBtn.Size = new System.Drawing.Size(100, 35);
            this.resetBtn.Style = Sunny.UI.UIStyle.Gray;
            this.resetBtn.Symbol = 61666;
            this.resetBtn.TabIndex = 15;
            this.resetBtn.Text = "恢复默认";
            this.resetBtn.Click += new System.EventHandler(this.resetBtn_Click);
            // 
            // okBtn
            // 
            this.okBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.okBtn.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(110)))), ((int)(((byte)(190)))), ((int)(((byte)(40)))));
            this.okBtn.FillHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(202)))), ((int)(((byte)(81)))));
            this.okBtn.FillPressColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(168)))), ((int)(((byte)(35)))));
            this.okBtn.FillSelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(168)))), ((int)(((byte)(35)))));
            this.okBtn.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.okBtn.Location = new System.Drawing.Point(315, 190);
            this.okBtn.MinimumSize = new System.Drawing.Size(1, 1);
            this.okBtn.Name = "okBtn";
            this.okBtn.RectColor = System.Drawing.Color.FromArgb(((int)(((byte)(110)))), ((int)(((byte)(190)))), ((int)(((byte)(40)))));
            this.okBtn.RectHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(202)))), ((int)(((byte)(81)))));
            this.okBtn.RectPressColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(168)))), ((int)(((byte)(35)))));
            this.okBtn.RectSelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(168)))), ((int)(((byte)(35)))));
            this.okBtn.Size = new System.Drawing.Size(100, 35);
            this.okBtn.Style = Sunny.UI.UIStyle.Green;
            this.okBtn.Symbol = 61457;
            this.okBtn.TabIndex = 14;
            this.okBtn.Text = "打开";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // autoSearchBtn
            // 
            this.autoSearchBtn.BackColor = System.Drawing.Color.Transparent;
            this.autoSearchBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.autoSearchBtn.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.autoSearchBtn.Location = new System.Drawing.Point(428, 73);
            this.autoSearchBtn.MinimumSize = new System.Drawing.Size(1, 1);
            this.autoSearchBtn.Name = "autoSearchBtn";
            this.autoSearchBtn.Padding = new System.Windows.Forms.Padding(22, 0, 0, 0);
            this.autoSearchBtn.Size = new System.Drawing.Size(131, 29);
            this.autoSearchBtn.TabIndex = 13;
            this.autoSearchBtn.Text = "自动寻找Pack";
            this.autoSearchBtn.Visible = false;
            // 
            // Selectedrbt
            // 
            this.Selectedrbt.BackColor = System.Drawing.Color.Transparent;
            this.Selectedrbt.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Selectedrbt.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.Selectedrbt.Location = new System.Drawing.Point(316, 73);
            this.Selectedrbt.MinimumSize = new System.Drawing.Size(1, 1);
            this.Selectedrbt.Name = "Selectedrbt";
            this.Selectedrbt.Padding = new System.Windows.Forms.Padding(22, 0, 0, 0);
            this.Selectedrbt.Size = new System.Drawing.Size(99, 29);
            this.Selectedrbt.TabIndex = 12;
            this.Selectedrbt.Text = "指定Pack";
            this.Selectedrbt.Visible = false;
            // 
            // packCmb
            // 
            this.packCmb.FillColor = System.Drawing.Color.White;
            this.packCmb.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.packCmb.Location = new System.Drawing.Point(410, 32);
            this.packCmb.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.packCmb.MinimumSize = new System.Drawing.Size(63, 0);
            this.packCmb.Name = "packCmb";
            this.packCmb.Padding = new System.Windows.Forms.Padding(0, 0, 30, 2);
            this.packCmb.Size = new System.Drawing.Size(150, 29);
            this.packCmb.TabIndex = 11;
            this.packCmb.Text = "Pack1";
            this.packCmb.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ulbPacknum
            // 
            this.ulbPacknum.AutoSize = true;
            this.ulbPacknum.BackColor = System.Drawing.Color.Transparent;
            this.ulbPacknum.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.ulbPacknum.Location = new System.Drawing.Point(312, 34);
            this.ulbPacknum.Name = "ulbPacknum";
            this.ulbPacknum.Size = new System.Drawing.Size(66, 21);
            this.ulbPacknum.TabIndex = 10;
            this.ulbPacknum.Text = "pack号:";
            this.ulbPacknum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // stopBitCmb
            // 
            this.stopBitCmb.FillColor = System.Drawing.Color.White;
            this.stopBitCmb.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.stopBitCmb.Location = new System.Drawing.Point(117, 198);
            this.stopBitCmb.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.stopBitCmb.MinimumSize = new System.Drawing.Size(63, 0);
            this.stopBitCmb.Name = "stopBitCmb";
            this.stopBitCmb.Padding = new System.Windows.Forms.Padding(0, 0, 30, 2);
            this.stopBitCmb.Size = new System.Drawing.Size(150, 29);
            this.stopBitCmb.TabIndex = 9;
            this.stopBitCmb.Text = "One";
            this.stopBitCmb.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ulbStopbits
            // 
            this.ulbStopbits.AutoSize = true;
            this.ulbStopbits.BackColor = System.Drawing.Color.Transparent;
            this.ulbStopbits.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.ulbStopbits.Location = new System.Drawing.Point(13, 202);
            this.ulbStopbits.Name = "ulbStopbits";
            this.ulbStopbits.Size = new System.Drawing.Size(74, 21);
            this.ulbStopbits.TabIndex = 8;
            this.ulbStopbits.Text = "停止位：";
            this.ulbStopbits.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dataBitCmb
            // 
            this.dataBitCmb.FillColor = System.Drawing.Color.White;
            this.dataBitCmb.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.dataBitCmb.Location = new System.Drawing.Point(117, 157);
            this.dataBitCmb.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.dataBitCmb.MinimumSize = new System.Drawing.Size(63, 0);
            this.dataBitCmb.Name = "dataBitCmb";
            this.dataBitCmb.Padding = new System.Windows.Forms.Padding(0, 0, 30, 2);
            this.dataBitCmb.Size = new System.Drawing.Size(150, 29);
            this.dataBitCmb.TabIndex = 7;
            this.dataBitCmb.Text = "8";
            this.dataBitCmb.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ulbDatabits
            // 
            this.ulbDatabits.AutoSize = true;
            this.ulbDatabits.BackColor = System.Drawing.Color.Transparent;
            this.ulbDatabits.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.ulbDatabits.Location = new System.Drawing.Point(13, 161);
            this.ulbDatabits.Name = "ulbDatabits";
            this.ulbDatabits.Size = new System.Drawing.Size(74, 21);
            this.ulbDatabits.TabIndex = 6;
            this.ulbDatabits.Text = "数据位：";
            this.ulbDatabits.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // parityCmb
            // 
            this.parityCmb.FillColor = System.Drawing.Color.White;
            this.parityCmb.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.parityCmb.Location = new System.Drawing.Point(117, 112);
            this.parityCmb.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.parityCmb.MinimumSize = new System.Drawing.Size(63, 0);
            this.parityCmb.Name = "parityCmb";
            this.parityCmb.Padding = new System.Windows.Forms.Padding(0, 0, 30, 2);
            this.parityCmb.Size = new System.Drawing.Size(150, 29);
            this.parityCmb.TabIndex = 5;
            this.parityCmb.Text = "None";
            this.parityCmb.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ulbParity
            // 
            this.ulbParity.AutoSize = true;
            this.ulbParity.BackColor = System.Drawing.Color.Transparent;
            this.ulbParity.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.ulbParity.Location = new System.Drawing.Point(13, 116);
            this.ulbParity.Name = "ulbParity";
            this.ulbParity.Size = new System.Drawing.Size(74, 21);
            this.ulbParity.TabIndex = 4;
            this.ulbParity.Text = "校验位：";
            this.ulbParity.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // baudrateCmb
            // 
            this.baudrateCmb.FillColor = System.Drawing.Color.White;
            this.baudrateCmb.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.baudrateCmb.Location = new System.Drawing.Point(117, 69);
            this.baudrateCmb.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.baudrateCmb.MinimumSize = new System.Drawing.Size(63, 0);
            this.baudrateCmb.Name = "baudrateCmb";
            this.baudrateCmb.Padding = new System.Windows.Forms.Padding(0, 0, 30, 2);
            this.baudrateCmb.Size = new System.Drawing.Size(150, 29);
            this.baudrateCmb.TabIndex = 3;
            this.baudrateCmb.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ulbBaudrate
            // 
            this.ulbBaudrate.AutoSize = true;
            this.ulbBaudrate.BackColor = System.Drawing.Color.Transparent;
            this.ulbBaudrate.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.ulbBaudrate.Location = new System.Drawing.Point(13, 73);
            this.ulbBaudrate.Name = "ulbBaudrate";
            this.ulbBaudrate.Size = new System.Drawing.Size(74, 21);
            this.ulbBaudrate.TabIndex = 2;
            this.ulbBaudrate.Text = "波特率：";
            this.ulbBaudrate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PortCmb
            // 
            this.PortCmb.FillColor = System.Drawing.Color.White;
            this.PortCmb.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.PortCmb.Location = new System.Drawing.Point(117, 28);
            this.PortCmb.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.PortCmb.MinimumSize = new System.Drawing.Size(63, 0);
            this.PortCmb.Name = "PortCmb";
            this.PortCmb.Padding = new System.Windows.Forms.Padding(0, 0, 30, 2);
            this.PortCmb.Size = new System.Drawing.Size(150, 29);
            this.PortCmb.TabIndex = 1;
            this.PortCmb.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ulbPort
            // 
            this.ulbPort.AutoSize = true;
            this.ulbPort.BackColor = System.Drawing.Color.Transparent;
            this.ulbPort.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.ulbPort.Location = new System.Drawing.Point(13, 32);
            this.ulbPort.Name = "ulbPort";
            this.ulbPort.Size = new System.Drawing.Size(74, 21);
            this.ulbPort.TabIndex = 0;
            this.ulbPort.Text = "串口号：";
            this.ulbPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ugbProgram
            // 
            this.ugbProgram.Controls.Add(this.prbDownload);
            this.ugbProgram.Controls.Add(this.downLoadBtn);
            this.ugbProgram.Controls.Add(this.browseBtn);
            this.ugbProgram.Controls.Add(this.txtFilePath);
            this.ugbProgram.Controls.Add(this.ulbChoosefile);
            this.ugbProgram.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.ugbProgram.Location = new System.Drawing.Point(13, 267);
            this.ugbProgram.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ugbProgram.MinimumSize = new System.Drawing.Size(1, 1);
            this.ugbProgram.Name = "ugbProgram";
            this.ugbProgram.Padding = new System.Windows.Forms.Padding(0, 32, 0, 0);
            this.ugbProgram.Size = new System.Drawing.Size(593, 119);
            this.ugbProgram.TabIndex = 1;
            this.ugbProgram.Text = "程序更新";
            // 
            // prbDownload
            // 
            this.prbDownload.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.prbDownload.Location = new System.Drawing.Point(17, 74);
            this.prbDownload.MinimumSize = new System.Drawing.Size(70, 5);
            this.prbDownload.Name = "prbDownload";
            this.prbDownload.Size = new System.Drawing.Size(549, 29);
            this.prbDownload.TabIndex = 17;
            this.prbDownload.Text = "0.0%";
            // 
            // downLoadBtn
            // 
            this.downLoadBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.downLoadBtn.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(110)))), ((int)(((byte)(190)))), ((int)(((byte)(40)))));
            this.downLoadBtn.FillHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(202)))), ((int)(((byte)(81)))));
            this.downLoadBtn.FillPressColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(168)))), ((int)(((byte)(35)))));
            this.downLoadBtn.FillSelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(168)))), ((int)(((byte)(35)))));
            this.downLoadBtn.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.downLoadBtn.Location = new System.Drawing.Point(488, 35);
            this.downLoadBtn.MinimumSize = new System.Drawing.Size(1, 1);
            this.downLoadBtn.Name = "downLoadBtn";
            this.downLoadBtn.RectColor = System.Drawing.Color.FromArgb(((int)(((byte)(110)))), ((int)(((byte)(190)))), ((int)(((byte)(40)))));
            this.downLoadBtn.RectHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(202)))), ((int)(((byte)(81)))));
            this.downLoadBtn.RectPressColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(168)))), ((int)(((byte)(35)))));
            this.downLoadBtn.RectSelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(168)))), ((int)(((byte)(35)))));
            this.downLoadBtn.Size = new System.Drawing.Size(102, 35);
            this.downLoadBtn.Style = Sunny.UI.UIStyle.Green;
            this.downLoadBtn.Symbol = 57490;
            this.downLoadBtn.TabIndex = 16;
            this.downLoadBtn.Text = "下载";
            this.downLoadBtn.Click += new System.EventHandler(this.downLoadBtn_Click);
            // 
            // browseBtn
            // 
            this.browseBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.browseBtn.FillColor = System.Drawing.Color.Transparent;
            this.browseBtn.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.browseBtn.ForeColor = System.Drawing.Color.Gold;
            this.browseBtn.Location = new System.Drawing.Point(448, 37);
            this.browseBtn.MinimumSize = new System.Drawing.Size(1, 1);
            this.browseBtn.Name = "browseBtn";
            this.browseBtn.Size = new System.Drawing.Size(34, 29);
            this.browseBtn.Style = Sunny.UI.UIStyle.Custom;
            this.browseBtn.Symbol = 61717;
            this.browseBtn.TabIndex = 15;
            this.browseBtn.Click += new System.EventHandler(this.browseBtn_Click);
            // 
            // txtFilePath
            // 
            this.txtFilePath.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtFilePath.FillColor = System.Drawing.Color.White;
            this.txtFilePath.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.txtFilePath.Location = new System.Drawing.Point(93, 37);
            this.txtFilePath.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtFilePath.Maximum = 2147483647D;
            this.txtFilePath.Minimum = -2147483648D;
            this.txtFilePath.MinimumSize = new System.Drawing.Size(1, 1);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.Padding = new System.Windows.Forms.Padding(5);
            this.txtFilePath.Size = new System.Drawing.Size(348, 29);
            this.txtFilePath.TabIndex = 10;
            // 
            // ulbChoosefile
            // 
            this.ulbChoosefile.AutoSize = true;
            this.ulbChoosefile.BackColor = System.Drawing.Color.Transparent;
            this.ulbChoosefile.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.ulbChoosefile.Location = new System.Drawing.Point(4, 40);
            this.ulbChoosefile.Name = "ulbChoosefile";
            this.ulbChoosefile.Size = new System.Drawing.Size(78, 21);
            this.ulbChoosefile.TabIndex = 9;
            this.ulbChoosefile.Text = "选择文件:";
            this.ulbChoosefile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MainFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(619, 400);
            this.Controls.Add(this.ugbProgram);
            this.Controls.Add(this.settingCbg);
            this.MaximizeBox = false;
            this.Name = "MainFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "固件更新 V1.0";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainFrm_FormClosed);
            this.Load += new System.EventHandler(this.MainFrm_Load);
            this.settingCbg.ResumeLayout(false);
            this.settingCbg.PerformLayout();
            this.ugbProgram.ResumeLayout(false);
            this.ugbProgram.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private UICheckBoxGroup settingCbg;
        private UIComboBox PortCmb;
        private UILabel ulbPort;
        private UIComboBox stopBitCmb;
        private UILabel ulbStopbits;
        private UIComboBox dataBitCmb;
        private UILabel ulbDatabits;
        private UIComboBox parityCmb;
        private UILabel ulbParity;
        private UIComboBox baudrateCmb;
        private UILabel ulbBaudrate;
        private UIComboBox packCmb;
        private UILabel ulbPacknum;
        private UISymbolButton okBtn;
        private UIRadioButton autoSearchBtn;
        private UIRadioButton Selectedrbt;
        private UISymbolButton resetBtn;
        private UIGroupBox ugbProgram;
        private UISymbolButton browseBtn;
        private UITextBox txtFilePath;
        private UILabel ulbChoosefile;
        private UISymbolButton downLoadBtn;
        private UIProcessBar prbDownload;
        private System.IO.Ports.SerialPort serialPort1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
    }
}
