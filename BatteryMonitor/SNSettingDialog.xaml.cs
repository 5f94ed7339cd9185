/*
 * Reads and writes two serial numbers, BoardSN and BatSN, for the pack currently shown by the
 * shared StudioCtrl, and shows the SNTxb text as a QR code. Each action builds a DataFrame from
 * StudioCtrl's protocol version, command set and pack index, then hands it to the owner through
 * requestSendEvent; the dialog never transmits anything itself. The model combo box picks the
 * mode: index 0 sends read requests and index 1 sends write requests. Writes are limited to 30
 * characters and are gated by a password checked against the SnLogin app setting until
 * StudioCtrl.SnAdmin is set. studioCtrl must be assigned before the window loads, because Loaded
 * builds frames from it straight away.
 */
using System;
using FirmwareUpdate.DataFrame;
using System.Configuration;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Core;
using Microsoft.VisualBasic;
using ZXing;
using ZXing.QrCode;

namespace BatteryMonitor
{
	public partial class SNSettingDialog : DXWindow
	{
		/// <summary>
		/// Signature of requestSendEvent; the event args carry the DataFrame the owner is asked to
		/// send.
		/// </summary>
		public delegate void infoevent(object sender, RequestSendEventArgs e);

		/// <summary>
		/// Shared state supplied by the owner: protocol version, command codes, pack index, the
		/// bound SN values and the SnAdmin flag.
		/// </summary>
		public StudioCtrl studioCtrl;

		/// <summary>
		/// Set only at the very end of Loaded, after both read requests are raised and the
		/// DataContext is bound.
		/// </summary>
		public bool isLoad = false;

		public event infoevent requestSendEvent;

		/// <summary>
		/// Raised with the frame's Comment after each request is passed on to the owner.
		/// </summary>
		public event OpenPromptDialogEvent openPromptDialogEvent;

		/// <summary>
		/// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates, which the managed Bitmap
		/// does not release.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		public SNSettingDialog()
		{
			InitializeComponent();
		}

		private void DXWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// The model list comes from one comma-separated resource string. Index 0 is the read
			// mode and index 1 is the write mode in every handler.
			modelComb.ItemsSource = ((string)Application.Current.Resources["SnSettingForm_ModelSource"]).Split(',');
			modelComb.SelectedIndex = 0;
			DataFrame readSnFrame = ReadSn();
			if (requestSendEvent != null)
			{
				// Each bound value is blanked before its read request is raised, so the old value
				// is not shown while the request is pending.
				studioCtrl.BoardSN = string.Empty;
				requestSendEvent(this, new RequestSendEventArgs(readSnFrame));
			}
			SNTxb.Focus();
			DataFrame readBatSnFrame = ReadBatSn();
			if (requestSendEvent != null)
			{
				studioCtrl.BatSN = string.Empty;
				requestSendEvent(this, new RequestSendEventArgs(readBatSnFrame));
			}
			// Binding is set after both requests, so the grid first shows the blanked values.
			mainGrid.DataContext = studioCtrl;
			isLoad = true;
		}

		/// <summary>
		/// Returns a System.Drawing.Bitmap. Text is encoded as UTF-8 without an ECI marker, with a
		/// one-module quiet zone at the given pixel size.
		/// </summary>
		public static Bitmap GenerateQrCode(string text, int width, int height)
		{
			BarcodeWriter barcodeWriter = new BarcodeWriter();
			barcodeWriter.Format = BarcodeFormat.QR_CODE;
			QrCodeEncodingOptions options = new QrCodeEncodingOptions
			{
				DisableECI = true,
				CharacterSet = "UTF-8",
				Width = width,
				Height = height,
				Margin = 1
			};
			barcodeWriter.Options = options;
			return barcodeWriter.Write(text);
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Index 0 reads the board SN back. Index 1 writes the text box contents. Any other
			// index does nothing.
			if (modelComb.SelectedIndex == 0)
			{
				DataFrame dataFrame = ReadSn();
				if (requestSendEvent != null)
				{
					studioCtrl.BoardSN = string.Empty;
					requestSendEvent(this, new RequestSendEventArgs(dataFrame));
					openPromptDialogEvent(dataFrame.Comment);
				}
			}
			else if (modelComb.SelectedIndex == 1)
			{
				// The frame has exactly 30 slots, so longer text is refused here rather than cut
				// off.
				if (SNTxb.Text.Length > 30)
				{
					MessageBox.Show((string)Application.Current.Resources["SnSettingForm_SNTooLong"], (string)Application.Current.Resources["SnSettingForm_SnTips"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
				else
				{
					DataFrame dataFrame = SetSn(SNTxb.Text);
					if (requestSendEvent != null)
					{
						if (!studioCtrl.SnAdmin)
						{
							// A matching password sets SnAdmin, so later writes in this session
							// skip the prompt. A wrong one clears it and sends nothing.
							if (Interaction.InputBox((string)Application.Current.Resources["LoginForm_EnterPassword"], (string)Application.Current.Resources["LoginForm_EnterPassword"]) == ConfigurationManager.AppSettings["SnLogin"])
							{
								studioCtrl.SnAdmin = true;
								requestSendEvent(this, new RequestSendEventArgs(dataFrame));
								openPromptDialogEvent(dataFrame.Comment);
							}
							else
							{
								studioCtrl.SnAdmin = false;
								DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"], (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"], MessageBoxButton.OK, MessageBoxImage.Hand);
							}
						}
						else
						{
							requestSendEvent(this, new RequestSendEventArgs(dataFrame));
							openPromptDialogEvent(dataFrame.Comment);
						}
					}
				}
			}
		}

		private void SNTxb_TextChanged(object sender, TextChangedEventArgs e)
		{
			// An empty box leaves the last QR image in place.
			if (!string.IsNullOrEmpty(SNTxb.Text))
			{
				Bitmap source = GenerateQrCode(SNTxb.Text, 200, 200);
				IntPtr hBitmap = source.GetHbitmap();
				BitmapSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
				// The image keeps its own copy: the GDI bitmap and the Bitmap are released here.
				DeleteObject(hBitmap);
				source.Dispose();
				Qrcode.Source = imageSource;
			}
		}

		private void ScanFlagCheck_Checked(object sender, RoutedEventArgs e)
		{
		}

		private void BatSnBtn_Click(object sender, RoutedEventArgs e)
		{
			if (modelComb.SelectedIndex == 0)
			{
				DataFrame dataFrame = ReadBatSn();
				if (requestSendEvent != null)
				{
					studioCtrl.BatSN = string.Empty;
					requestSendEvent(this, new RequestSendEventArgs(dataFrame));
					openPromptDialogEvent(dataFrame.Comment);
				}
			}
			else if (modelComb.SelectedIndex == 1)
			{
				if (BatSNTxb.Text.Length > 30)
				{
					MessageBox.Show((string)Application.Current.Resources["SnSettingForm_BatSnTooLong"], (string)Application.Current.Resources["SnSettingForm_SnTips"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}
				DataFrame dataFrame = SetBatSn(BatSNTxb.Text);
				if (requestSendEvent != null)
				{
					if (!studioCtrl.SnAdmin)
					{
						if (Interaction.InputBox((string)Application.Current.Resources["LoginForm_EnterPassword"], (string)Application.Current.Resources["LoginForm_EnterPassword"]) == ConfigurationManager.AppSettings["SnLogin"])
						{
							studioCtrl.SnAdmin = true;
							requestSendEvent(this, new RequestSendEventArgs(dataFrame));
							openPromptDialogEvent(dataFrame.Comment);
						}
						else
						{
							studioCtrl.SnAdmin = false;
							DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"], (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"], MessageBoxButton.OK, MessageBoxImage.Hand);
						}
					}
					else
					{
						requestSendEvent(this, new RequestSendEventArgs(dataFrame));
						openPromptDialogEvent(dataFrame.Comment);
					}
				}
			}
		}

		private void BatTxb_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Only warns. The text is kept, and every further keystroke past 30 characters shows
			// the warning again.
			if (BatSNTxb.Text.Length > 30)
			{
				MessageBox.Show((string)Application.Current.Resources["SnSettingForm_BatSnTooLong"], (string)Application.Current.Resources["SnSettingForm_SnTips"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		private void SNTxb_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// A TextBox MaxLength of 0 means no limit. The 30-character check below still
				// stops an over-long write from being sent.
				SNTxb.MaxLength = 0;
				if (SNTxb.Text.Length > 30)
				{
					MessageBox.Show((string)Application.Current.Resources["SnSettingForm_SNTooLong"], (string)Application.Current.Resources["SnSettingForm_SnTips"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}
				DataFrame dataFrame = SetSn(SNTxb.Text);
				if (requestSendEvent != null)
				{
					if (!studioCtrl.SnAdmin)
					{
						if (Interaction.InputBox((string)Application.Current.Resources["LoginForm_EnterPassword"], (string)Application.Current.Resources["LoginForm_EnterPassword"]) == ConfigurationManager.AppSettings["SnLogin"])
						{
							studioCtrl.SnAdmin = true;
							requestSendEvent(this, new RequestSendEventArgs(dataFrame));
							openPromptDialogEvent(dataFrame.Comment);
						}
						else
						{
							studioCtrl.SnAdmin = false;
							DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"], (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"], MessageBoxButton.OK, MessageBoxImage.Hand);
						}
					}
					else
					{
						requestSendEvent(this, new RequestSendEventArgs(dataFrame));
						openPromptDialogEvent(dataFrame.Comment);
					}
				}
			}
		}

		private void ScanFlagCheck_Click(object sender, RoutedEventArgs e)
		{
			// When checked, both boxes accept input of any length and the length checks apply only
			// at send time. When unchecked, the boxes cap typing at 30.
			if (scanFlagCheck.IsChecked.Value)
			{
				SNTxb.MaxLength = 0;
				BatSNTxb.MaxLength = 0;
			}
			else
			{
				SNTxb.MaxLength = 30;
				BatSNTxb.MaxLength = 30;
			}
		}

		private void SNTxb_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Pressing Enter here works like BatSnBtn in write mode, whatever model is selected.
		/// </summary>
		private void BatSNTxb_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				BatSNTxb.MaxLength = 0;
				if (BatSNTxb.Text.Length > 30)
				{
					MessageBox.Show((string)Application.Current.Resources["SnSettingForm_BatSnTooLong"], (string)Application.Current.Resources["SnSettingForm_SnTips"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}
				DataFrame dataFrame = SetBatSn(BatSNTxb.Text);
				if (requestSendEvent != null)
				{
					if (!studioCtrl.SnAdmin)
					{
						if (Interaction.InputBox((string)Application.Current.Resources["LoginForm_EnterPassword"], (string)Application.Current.Resources["LoginForm_EnterPassword"]) == ConfigurationManager.AppSettings["SnLogin"])
						{
							studioCtrl.SnAdmin = true;
							requestSendEvent(this, new RequestSendEventArgs(dataFrame));
							openPromptDialogEvent(dataFrame.Comment);
						}
						else
						{
							studioCtrl.SnAdmin = false;
							DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"], (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"], MessageBoxButton.OK, MessageBoxImage.Hand);
						}
					}
					else
					{
						requestSendEvent(this, new RequestSendEventArgs(dataFrame));
						openPromptDialogEvent(dataFrame.Comment);
					}
				}
			}
		}

		private DataFrame ReadSn()
		{
			int curDispPackIndex = studioCtrl.CurDispPackIndex;
			// A read request carries no parameters. The reply is not handled in this dialog.
			return new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_GetSN, curDispPackIndex, new ParaInfo[0])
			{
				Comment = (string)Application.Current.Resources["SnSettingForm_GetBatSn"]
			};
		}

		private DataFrame SetSn(string sn)
		{
			// Each character takes one 1-byte slot, padded with spaces up to 30. For example,
			// "AB12" fills slots 0–3, and slots 4–29 hold ' '.
			ParaInfo[] paraArray = new ParaInfo[30];
			int curDispPackIndex = studioCtrl.CurDispPackIndex;
			for (int i = 0; i < 30; i++)
			{
				paraArray[i].ByteNum = 1;
				if (i < sn.Length)
				{
					// Callers reject text longer than 30 characters, so every character of sn fits
					// in a slot.
					paraArray[i].Value = sn[i];
				}
				else
				{
					paraArray[i].Value = ' ';
				}
			}
			return new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetSN, curDispPackIndex, paraArray)
			{
				Comment = (string)Application.Current.Resources["SnSettingForm_SetBatSn"]
			};
		}

		private DataFrame ReadBatSn()
		{
			int curDispPackIndex = studioCtrl.CurDispPackIndex;
			return new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_GetBatSN, curDispPackIndex, new ParaInfo[0])
			{
				Comment = (string)Application.Current.Resources["SnSettingForm_GetBmsSn"]
			};
		}

		/// <summary>
		/// Builds the same 30-slot, space-padded layout as SetSn, but with the CID2_SetBatSN
		/// command.
		/// </summary>
		private DataFrame SetBatSn(string sn)
		{
			ParaInfo[] paraArray = new ParaInfo[30];
			int curDispPackIndex = studioCtrl.CurDispPackIndex;
			for (int i = 0; i < 30; i++)
			{
				paraArray[i].ByteNum = 1;
				if (i < sn.Length)
				{
					paraArray[i].Value = sn[i];
				}
				else
				{
					paraArray[i].Value = ' ';
				}
			}
			return new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetBatSN, curDispPackIndex, paraArray)
			{
				Comment = (string)Application.Current.Resources["SnSettingForm_SetBmsSn"]
			};
		}
	}
}
