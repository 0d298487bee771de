/*
 * Wraps native coredll power calls. PowerInfo reads battery charge percentages through
 * GetSystemPowerStatusEx, logging any exception and returning 0 in that case. PowerMethods.Start
 * requests state D0 for the device named "BKL1:" and starts a timer that keeps resetting the
 * system idle timer; Stop sets that device to Unspecified and disposes the timer, so Start must
 * run before Stop.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using GlobalTypesWM;

namespace ClientTypesWM
{
    public static class PowerControl
    {
		private const int POWER_NAME = 0x00000001;

		public sealed class PowerInfo
		{
			/// <summary>
			/// Sequential-layout classes are passed to native code as a pointer and filled in
			/// place, so field order and types must match the native structure exactly.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			internal class SYSTEM_POWER_STATUS_EX
			{
				public byte ACLineStatus;

				public byte BatteryFlag;

				public byte BatteryLifePercent;

				public byte Reserved1;

				public uint BatteryLifeTime;

				public uint BatteryFullLifeTime;

				public byte Reserved2;

				public byte BackupBatteryFlag;

				public byte BackupBatteryLifePercent;

				public byte Reserved3;

				public uint BackupBatteryLifeTime;

				public uint BackupBatteryFullLifeTime;
			}

			[StructLayout(LayoutKind.Sequential)]
			internal class SYSTEM_POWER_STATUS_EX2
			{
				public byte ACLineStatus;

				public byte BatteryFlag;

				public byte BatteryLifePercent;

				public byte Reserved1;

				public uint BatteryLifeTime;

				public uint BatteryFullLifeTime;

				public byte Reserved2;

				public byte BackupBatteryFlag;

				public byte BackupBatteryLifePercent;

				public byte Reserved3;

				public uint BackupBatteryLifeTime;

				public uint BackupBatteryFullLifeTime;

				public uint BatteryVoltage;

				public uint BatteryCurrent;

				public uint BatteryAverageCurrent;

				public uint BatteryAverageInterval;

				public uint BatterymAHourConsumed;

				public uint BatteryTemperature;

				public uint BackupBatteryVoltage;

				public byte BatteryChemistry;
			}

			[DllImport("coredll", EntryPoint = "GetSystemPowerStatusEx")]
			private static extern uint GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX lpSystemPowerStatus, bool fUpdate);
		 
			[DllImport("coredll", EntryPoint = "GetSystemPowerStatusEx2")]
			private static extern uint GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 lpSystemPowerStatus, uint dwLen, bool fUpdate);

			public static byte ReportPowerStatus()
			{
				byte byteLife = 0;

				try
                {
					SYSTEM_POWER_STATUS_EX systemPowerStatus = new SYSTEM_POWER_STATUS_EX();

					// Passing true asks for current data from the driver instead of cached values.
					GetSystemPowerStatusEx(systemPowerStatus, true);

					byteLife = systemPowerStatus.BatteryLifePercent;
				}
				catch (Exception e)
                {
					GlobalTypesWM.ExceptionUtils.Process("Ошибка при получении состояния батареи", e);
                }

				return byteLife;
			}

			/// <summary>
			/// Returns the same main-battery percentage as ReportPowerStatus.
			/// </summary>
			public static byte Power1
			{
				get
				{
					byte byteLife = 0;

					try
					{
						SYSTEM_POWER_STATUS_EX systemPowerStatus = new SYSTEM_POWER_STATUS_EX();

						GetSystemPowerStatusEx(systemPowerStatus, true);

						byteLife = systemPowerStatus.BatteryLifePercent;
					}
					catch (Exception e)
					{
						GlobalTypesWM.ExceptionUtils.Process("Ошибка при получении состояния батареи", e);
					}

					return byteLife;
				}
			}

			public static byte Power2
			{
				get
				{
					byte byteLife = 0;

					try
					{
						SYSTEM_POWER_STATUS_EX systemPowerStatus = new SYSTEM_POWER_STATUS_EX();

						GetSystemPowerStatusEx(systemPowerStatus, true);

						// Same query as Power1, but returns the backup battery percentage.
						byteLife = systemPowerStatus.BackupBatteryLifePercent;
					}
					catch (Exception e)
					{
						GlobalTypesWM.ExceptionUtils.Process("Ошибка при получении состояния батареи", e);
					}

					return byteLife;
				}
			}
		}

		private enum DevicePowerState
		{
			/// <summary>
			/// D0 to D4 follow the Windows CE device power states, D0 being full power; Unspecified
			/// is -1.
			/// </summary>
			Unspecified = -1,
			D0,
			D1,
			D2,
			D3,
			D4
		}

		public sealed class PowerMethods
		{
			[DllImport("coredll.dll", EntryPoint = "SystemIdleTimerReset")]
			private static extern void SystemIdleTimerReset();

			[DllImport("coredll.dll", EntryPoint = "SetDevicePower", SetLastError = true)]
			private static extern int SetDevicePower(string pvDevice, int dwDeviceFlags, DevicePowerState DeviceState);

			/// <summary>
			/// A System.Threading.Timer, so callbacks run on thread-pool threads; the static
			/// reference keeps it alive, since an unreferenced timer can be collected and stop
			/// firing.
			/// </summary>
			static Timer timer;
			static AutoResetEvent autoEvent;

			public static void Start()
			{
				SetDevicePower("BKL1:", POWER_NAME, DevicePowerState.D0);
				autoEvent = new AutoResetEvent(true);
				TimerCallback tcb = ProcessTimerEvent;
				// First reset after 18,000 ms, then every 9,000 ms; the event is passed as state,
				// but ProcessTimerEvent does not read it.
				timer = new Timer(tcb, autoEvent, 180 * 100, 90 * 100);
			}

			public static void Stop()
			{
				SetDevicePower("BKL1:", POWER_NAME, DevicePowerState.Unspecified);
				timer.Dispose();
			}

			private static void ProcessTimerEvent(object obj)
			{
				// Resetting the idle timer on each tick keeps the system from counting the device
				// as idle while the timer runs.
				SystemIdleTimerReset();
			}
		}
    }
}
