/*
 * Main window that receives socket and GPS callbacks from worker threads and forwards them to the
 * server representer or the terminal controller on the UI thread. Each public entry point returns
 * at once if the form is disposed. Off the UI thread it queues the matching cached delegate with
 * BeginInvoke; on the UI thread it calls the delegate directly. The private handlers forward only
 * when their target property is set, so events that arrive before assignment are dropped.
 * Exceptions on either side are reported through ClientExceptionUtils and not rethrown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

using VelsaLix.Terminals;
using TaxiGlobalTypes.Terminals;
using Max.Communications;
using Max.Controls;
using Max.Resources;
using Max.Client;

using GPSWM;
using ClientTypesWM;
using VelsaLix;
using static ClientTypesWM.Constants;
using TaxiExchangeTypes.Terminals;
using VelsaLix.Java.Packets;
using Communications.Sockets.Packets;
using GlobalTypesWM;

namespace Max
{
	public class MainForm : TerminalContainerFormBase, ITerminalHost, ITerminalGPSHost
	{
		#region Fields

		TaxiServerRepresenter taxiServerRepresenter;
		DriverTerminalClientController driverTerminalClientController;

		/// <summary>
		/// These are kept as fields because BeginInvoke takes a Delegate, and a method group cannot
		/// convert to that type directly; each is bound once in the constructor.
		/// </summary>
		ProcessPacketFromServerDelegate PacketsProcessor;
		ProcessConnectionFailedDelegate ConnectionFailedProcessor;
		ProcessNormalDisconnectFromServerDelegate NormalDisconnectFromServerProcessor;
		ProcessReciveSocketExceptionDelegate ReciveSocketExceptionProcessor;
		ProcessSendSocketExceptionDelegate SendSocketExceptionProcessor;
		GPSDataProcessorDelegate GPSDataProcessor;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructors

		/// <summary>
		/// The delegate fields must be bound here, before any callback can arrive; otherwise the
		/// entry points would invoke null.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			PacketsProcessor = PacketsProcessorMethod;
			ConnectionFailedProcessor = ConnectionFailedProcessorMethod;
			NormalDisconnectFromServerProcessor = NormalDisconnectFromServerProcessorMethod;
			SendSocketExceptionProcessor = SendSocketExceptionProcessorMethod;
			ReciveSocketExceptionProcessor = ReciveSocketExceptionProcessorMethod;
			GPSDataProcessor = GPSDataProcessorMethod;

			this.WindowState = FormWindowState.Normal;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set by the owner after construction; until then, packets, disconnects and socket errors
		/// are ignored.
		/// </summary>
		public TaxiServerRepresenter TaxiServerRepresenter
		{
			get
			{
				return taxiServerRepresenter;
			}
			set
			{
				if (taxiServerRepresenter != value)
				{
					taxiServerRepresenter = value;
				}
			}
		}

		/// <summary>
		/// Target for GPS data; while it is null, GPS packets are dropped.
		/// </summary>
		public DriverTerminalClientController DriverTerminalClientController
		{
			get
			{
				return driverTerminalClientController;
			}
			set
			{
				if (driverTerminalClientController != value)
				{
					driverTerminalClientController = value;
				}
			}
		}

		StatesController StatesController
		{
			get;
			set;
		}

		#endregion

		#region ITerminalHost Members

		#region Stuff

		/// <summary>
		/// Off the UI thread the method is queued and this call returns before it runs, so
		/// exceptions the method throws later are not caught by this try block. On the UI thread
		/// the method runs synchronously inside the try.
		/// </summary>
		public void ProcessMethodFromMainThread(EmptyParamsDelegate method)
		{
			try
			{
				if (IsDisposed)
				{
					return;
				}

				if (this.InvokeRequired)
				{
					BeginInvoke(method);
				}
				else
				{
					method();
				}
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process("ProcessMethodFromMainThread. Ошибка при вызове метода и рабочего потока", ex);
			}
		}

		#endregion

		#region Socket Commands

		/// <summary>
		/// Runs on the UI thread through ProcessPacketFromServer; a failure on one packet is logged
		/// and does not stop later packets.
		/// </summary>
		public void PacketsProcessorMethod(Packet packet)
		{
			try
			{
				if (TaxiServerRepresenter != null)
				{
					TaxiServerRepresenter.ProcessRecivedPacket(packet);
				}
			}
			catch (Exception ex)
			{
				ClientTypesWM.ClientExceptionUtils.Process("PacketsProcessorMethod. Ошибка при обработке пакета с сервера: ", ex);
			}
		}

		public void ProcessPacketFromServer(Packet packet)
		{
			try
			{
				if (IsDisposed)
				{
					return;
				}

				if (this.InvokeRequired)
				{
					BeginInvoke(PacketsProcessor, packet);
				}
				else
				{
					PacketsProcessor(packet);
				}
			}
			catch (Exception ex)
			{
				ClientTypesWM.ClientExceptionUtils.Process("Ошибка при обработке пакета с сервера", ex);
			}
		}

		#region Error

		private void ConnectionFailedProcessorMethod(Exception ex)
		{
			try
			{
				if (TaxiServerRepresenter != null)
				{
					TaxiServerRepresenter.ConnectionFailedFromMainThread(ex);
				}
			}
			catch (Exception exc)
			{
				ClientTypesWM.ClientExceptionUtils.Process("Ошибка при обработке неудачного подключения к серверу: ", exc);
			}
		}

		/// <summary>
		/// Unlike the other entry points, this always queues with BeginInvoke, even on the UI
		/// thread, so the handler runs only when the message loop reaches it. It also has no try
		/// block, so a BeginInvoke failure reaches the caller.
		/// </summary>
		public void ConnectionFailed(Exception ex)
		{
			if (IsDisposed)
			{
				return;
			}

			BeginInvoke(ConnectionFailedProcessor, ex);
		}

		#endregion

		#region  NormalDisconnectFromServer

		private void NormalDisconnectFromServerProcessorMethod()
		{
			try
			{
				if (TaxiServerRepresenter != null)
				{
					TaxiServerRepresenter.NormalDisconnectFromServerFromMainThread();
				}
			}
			catch (Exception ex)
			{
				ClientTypesWM.ClientExceptionUtils.Process("NormalDisconnectFromServerProcessorMethod. Ошибка при обработке отключения от сервера: ", ex);
			}
		}

		public void NormalDisconnectFromServer()
		{
			try
			{
				if (IsDisposed)
				{
					return;
				}

				if (InvokeRequired)
				{
					BeginInvoke(NormalDisconnectFromServerProcessor);
				}
				else
				{
					NormalDisconnectFromServerProcessor();
				}
			}
			catch (Exception ex)
			{
				ClientTypesWM.ClientExceptionUtils.Process("Ошибка при обработке отключения от сервера: ", ex);
			}
		}

		#endregion

		/// <summary>
		/// Receive and send errors take the same path as disconnects: the public entry point
		/// marshals the call, and this handler forwards to the representer.
		/// </summary>
		private void ReciveSocketExceptionProcessorMethod(Exception ex)
		{
			try
			{
				if (TaxiServerRepresenter != null)
				{
					TaxiServerRepresenter.ProcessReciveSocketExceptionFromMainThread(ex);
				}
			}
			catch (Exception exc)
			{
				ClientTypesWM.ClientExceptionUtils.Process("ReciveSocketExceptionProcessorMethod. Ошибка при обработке ошибки чтения данных с сервера: ", exc);
			}
		}

		public void ProcessReciveSocketException(Exception ex)
		{
			try
			{
				if (IsDisposed)
				{
					return;
				}
				if (this.InvokeRequired)
				{
					BeginInvoke(ReciveSocketExceptionProcessor, ex);
				}
				else
				{
					ReciveSocketExceptionProcessor(ex);
				}
			}
			catch (Exception exc)
			{
				ClientTypesWM.ClientExceptionUtils.Process("Ошибка при обработке ошибки чтения данных с сервера: ", exc);
			}
		}

		private void SendSocketExceptionProcessorMethod(Exception ex)
		{
			try
			{
				if (TaxiServerRepresenter != null)
				{
					TaxiServerRepresenter.ProcessSendSocketExceptionFromMainThread(ex);
				}
			}
			catch (Exception exc)
			{
				ClientTypesWM.ClientExceptionUtils.Process("SendSocketExceptionProcessorMethod. Ошибка при обработке ошибки отправки данных на сервер: ", exc);
			}
		}

		public void ProcessSendSocketException(Exception ex)
		{
			try
			{
				if (IsDisposed)
				{
					return;
				}
				if (this.InvokeRequired)
				{
					BeginInvoke(SendSocketExceptionProcessor, ex);
				}
				else
				{
					SendSocketExceptionProcessor(ex);
				}
			}
			catch (Exception exc)
			{
				ClientTypesWM.ClientExceptionUtils.Process("Ошибка при обработке ошибки отправки данных на сервер: ", exc);
			}
		}

		#endregion

		#endregion

		#region ITerminalGPSHost members

		#region GPS

		/// <summary>
		/// Unlike the socket handlers, this sends GPS data to the terminal controller, not to the
		/// server representer.
		/// </summary>
		private void GPSDataProcessorMethod(GPSPacket gpsPacket)
		{
			try
			{
				if (DriverTerminalClientController != null)
				{
					DriverTerminalClientController.ProcessGPSDataFromMainThread(gpsPacket);
				}
			}
			catch (Exception ex)
			{
				ClientTypesWM.ClientExceptionUtils.Process("GPSDataProcessorMethod. Ошибка при обработке GPS-данных: ", ex);
			}
		}

		public void ProcessGPSData(GPSPacket gpsPacket)
		{
			try
			{
				if (IsDisposed)
				{
					return;
				}
				if (this.InvokeRequired)
				{
					BeginInvoke(GPSDataProcessor, gpsPacket);
				}
				else
				{
					GPSDataProcessor(gpsPacket);
				}
			}
			catch (Exception ex)
			{
				ClientTypesWM.ClientExceptionUtils.Process("Ошибка при обработке GPS-данных: ", ex);
			}
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Each signature matches its handler method, so the handler can be stored in a field above
		/// and passed to BeginInvoke together with its argument.
		/// </summary>
		delegate void ProcessPacketFromServerDelegate(Packet packet);
		delegate void ProcessConnectionFailedDelegate(Exception ex);
		delegate void ProcessNormalDisconnectFromServerDelegate();
		delegate void ProcessReciveSocketExceptionDelegate(Exception ex);
		delegate void ProcessSendSocketExceptionDelegate(Exception ex);
		delegate void GPSDataProcessorDelegate(GPSPacket gpsPacket);

		#endregion

		#endregion

		#region Protected Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = false;
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.Text = "Maxima Taxi Mobile";

			this.ResumeLayout(false);
		}

		#endregion
	}
}
