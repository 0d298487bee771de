/*
 * Shows GPS connection settings as rows of an owner-drawn options list and keeps them in step with
 * a presenter through IOptionsGPSView. FillListItems adds five rows, and each row's position is
 * also its id, so the listId fields both match clicked items and index List.Items. Clicking the
 * port or speed row opens a button menu built from the lists passed to SetAvalibleGPSSources and
 * SetAvalibleCommBaudRates. Clicking the search row starts a thread-pool probe of COM1 to COM9,
 * which reports progress and writes back the port, speed and mode it finds through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using GPSWM;
using GPSWM.Devices;
using GPSWM.Devices.Serial;
using GlobalTypesWM;

namespace Max.ViewRepresentersForStates.Views.Options
{
    public class OptionsGPS : OptionsPart, IOptionsGPSView
    {
        #region Data

        /// <summary>
        /// Used both as the exclusive upper bound of probed port numbers (COM1 to COM9) and as the
        /// number of raw reads tried at each speed in the IsGPS methods.
        /// </summary>
        private const int MAX_COMM = 10;

        /// <summary>
        /// Each id is the row's position as added in FillListItems, and the properties and
        /// UpdateCommSearchText index List.Items with these values, so reordering the rows there
        /// means changing these numbers too.
        /// </summary>
        private int listIdCommPort = 0;
        private int listIdBaudRate = 1;
        private int listIdAlternativeCommCE = 2;
        private int listIdAlternativeComm = 3;
        private int listIdSearchComm = 4;

        /// <summary>
        /// Backing fields for CommPort and BaudRate; null or empty makes those getters return their
        /// fallback text.
        /// </summary>
        private string commPort;
        private string baudRate;

        /// <summary>
        /// Set by the worker at the start of a search and cleared in its finally block, always
        /// under sync_inSearchProcess, so two quick clicks cannot start two probes.
        /// </summary>
        private bool inSearchProcess = false;
        private Object sync_inSearchProcess = new Object();

        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds the rows in the order the listId fields assume. The checkbox rows take their
        /// state from the Use… getters, which return false while List.Items is still empty.
        /// </summary>
        protected override void FillListItems(OwnerDrawList list)
        {
            List<OwnerDrawListItem> items = list.Items;

            List<OwnerDrawListItem> listItems = new List<OwnerDrawListItem>();

            listItems.Add(new OwnerDrawListItem_NamedValue(listIdCommPort.ToString(), "COM порт", CommPort));
            listItems.Add(new OwnerDrawListItem_NamedValue(listIdBaudRate.ToString(), "Скорость передачи данных", BaudRate));

            listItems.Add(new OwnerDrawListItem_CheckedValue(listIdAlternativeCommCE.ToString(), "Подключаться к GPS, как на навигаторе", UseAlternativeCommConnectionCE));
            listItems.Add(new OwnerDrawListItem_CheckedValue(listIdAlternativeComm.ToString(), "Альтернативный вариант подключения (WinMobile)", UseAlternativeCommConnection));

            listItems.Add(new OwnerDrawListItem_NamedValue(listIdSearchComm.ToString(), "Определить GPS-приёмник автоматически", ""));

            // Rows are appended to whatever the list already holds, so the index lookups elsewhere
            // rely on these rows being the first ones.
            items.AddRange(listItems);
        }

        /// <summary>
        /// Dispatches on the clicked row's id string; the two checkbox rows have no branch here.
        /// Exceptions from the dialogs or index lookups go to ClientExceptionUtils.Process instead
        /// of escaping to the list control.
        /// </summary>
        protected override void OnClickListItem(OwnerDrawListItem selectedItem)
        {
            try
            {
                if (selectedItem.Id.Equals(listIdCommPort.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    // Menu id 0 is kept for the not-set choice, so the source at index k gets id
                    // k+1 and the result is mapped back with minus one. For example, with sources
                    // ["COM1","COM4"], picking COM4 returns "2" and selects sources[1].
                    List<ButtonsListItem> commItems = new List<ButtonsListItem>();

                    commItems.Add(new ButtonsListItem(0.ToString(), "Не задан"));
                    int idItem = 1;
                    if (sources != null)
                    {
                        foreach (string comm in sources)
                        {
                            string id = idItem.ToString();
                            commItems.Add(new ButtonsListItem(id, comm));
                            ++idItem;
                        }
                    }

                    // Focus is taken back after the dialog closes; a null or empty result counts
                    // as a cancel and leaves the setting as it was.
                    string result = ButtonsMenuForm.ShowDlg(this, 6, Program.taxiClientController.Options,
                        commItems);
                    Focus();
                    if (!string.IsNullOrEmpty(result))
                    {
                        if (result == 0.ToString())
                        {
                            // Clearing the field makes the CommPort getter return the not-set
                            // text, which the row then shows.
                            CommPort = "";
                        }
                        else
                        {
                            CommPort = sources[int.Parse(result) - 1];
                        }

                        this.List.Items[listIdCommPort].Text = CommPort;
                    }
                }
                else if (selectedItem.Id.Equals(listIdBaudRate.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    // Unlike the port menu there is no reserved entry, so ids start at 0 and the
                    // result indexes baudRates directly; picking the third rate returns "2" and
                    // selects baudRates[2].
                    List<ButtonsListItem> baudRateItems = new List<ButtonsListItem>();

                    int idItem = 0;
                    if (baudRates != null)
                    {
                        foreach (string rate in baudRates)
                        {
                            string id = idItem.ToString();
                            baudRateItems.Add(new ButtonsListItem(id, rate));
                            ++idItem;
                        }
                    }

                    string result = ButtonsMenuForm.ShowDlg(this, 9, Program.taxiClientController.Options,
                        baudRateItems);
                    Focus();
                    if (!string.IsNullOrEmpty(result))
                    {
                        if (string.IsNullOrEmpty(result))
                        {
                            BaudRate = "4800";
                        }
                        else
                        {
                            BaudRate = baudRates[int.Parse(result)];
                        }

                        this.List.Items[listIdBaudRate].Text = BaudRate;
                    }
                }
                else if (selectedItem.Id.Equals(listIdSearchComm.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    // The row text changes before the worker is queued, so feedback shows at once;
                    // later messages arrive through UpdateCommSearchText.
                    this.List.Items[listIdSearchComm].Text = "Поиск GPS...";

                    StartGPSCommSearchAsync();
                }
            }
            catch (Exception ex)
            {
                ClientExceptionUtils.Process("Ошибка при настройке COM-порта", ex);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Display value of the port: returns the not-set text when nothing is chosen, whereas
        /// CurrentGPSSource returns the raw field.
        /// </summary>
        public string CommPort
        {
            get
            {
                if (string.IsNullOrEmpty(commPort))
                {
                    return "Не задан";
                }

                return commPort;
            }

            set
            {
                if (commPort != value)
                {
                    commPort = value;
                }
            }
        }

        /// <summary>
        /// Display value of the speed, falling back to 4800 when unset; CurrentBaudRate reads the
        /// list row instead of this field.
        /// </summary>
        public string BaudRate
        {
            get
            {
                if (string.IsNullOrEmpty(baudRate))
                {
                    return "4800";
                }

                return baudRate;
            }

            set
            {
                if (baudRate != value)
                {
                    baudRate = value;
                }
            }
        }

        #endregion

        #region GPS Auto configure

        private delegate void SetGPSOptionsDelegate(string addressCOM, int speed, bool useCEMode, bool useWMMode);

        /// <summary>
        /// Speeds are tried from fastest to slowest, and the first one at which a GPS string is
        /// read is reported, so 4800 is tried last.
        /// </summary>
        private List<int> speeds = new List<int>
            {
                115200, 57600, 38400, 19200, 9600, 4800,
            };

        /// <summary>
        /// Runs the probe on a thread-pool thread so the UI thread is not blocked by the long
        /// sleeps and serial reads.
        /// </summary>
        private void StartGPSCommSearchAsync()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(StartGPSCommSearch);
        }

        /// <summary>
        /// Worker entry point. It tries four passes in a fixed order, each over COM1 to COM9: the
        /// external-library device if the CE checkbox is ticked, the internal device if the
        /// WinMobile checkbox is ticked, then the plain serial device with names like COM3, and
        /// finally names like COM3:. The first port that yields a GPS string wins: its settings are
        /// written back with the matching mode flags and the method returns.
        /// </summary>
        private void StartGPSCommSearch(object state)
        {
            try
            {
                // Check and set happen under one lock, so a request arriving while a search runs
                // returns at once and leaves the flag alone.
                lock (sync_inSearchProcess)
                {
                    if (inSearchProcess)
                    {
                        return;
                    }

                    inSearchProcess = true;
                }

                // The finally block clears the flag on every exit, including the early returns
                // after a port is found and any exception thrown by a probe.
                try
                {

                    // сначала пробуем поискать в нативном варианте для терминала
                    if (UseAlternativeCommConnectionCE)
                    {
                        for (int i = 1; i < MAX_COMM; i++)
                        {
                            string addressCOM = "COM" + i;
                            UpdateCommSearchText(string.Format("Проверяем порт {0}", addressCOM));
                            int speed;
                            if (IsGPSNative(i, out speed))
                            {
                                SetGPSOptions(addressCOM, speed, true, false);
                                UpdateCommSearchText(string.Format("GPS данные поступают с {0} (native)", addressCOM));
                                return;
                            }
                            else
                            {
                                // A three-second pause after each failed port; with nine ports per
                                // pass this alone adds 27 seconds to a pass that finds nothing.
                                System.Threading.Thread.Sleep(3000);
                                Application.DoEvents();
                            }
                        }
                    }
                    
                    if (UseAlternativeCommConnection)
                    {
                        for (int i = 1; i < MAX_COMM; i++)
                        {
                            string addressCOM = "COM" + i;
                            UpdateCommSearchText(string.Format("Проверяем порт {0}", addressCOM));
                            int speed;
                            if (IsGPSInternal(addressCOM, out speed))
                            {
                                SetGPSOptions(addressCOM, speed, false, true);
                                UpdateCommSearchText(string.Format("GPS данные поступают с {0} (wm)", addressCOM));
                                return;
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(3000);
                                Application.DoEvents();
                            }
                        }
                    }

                    // This pass runs whatever the checkboxes say, after any checkbox-driven pass
                    // has failed.
                    for (int i = 1; i < MAX_COMM; i++)
                    {
                        string addressCOM = "COM" + i;
                        UpdateCommSearchText(string.Format("Проверяем порт {0}", addressCOM));
                        int speed;
                        if (IsGPS(addressCOM, out speed))
                        {
                            SetGPSOptions(addressCOM, speed, false, false);
                            UpdateCommSearchText(string.Format("GPS данные поступают с {0}", addressCOM));
                            return;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(3000);
                            Application.DoEvents();
                        }
                    }

                    for (int i = 1; i < MAX_COMM; i++)
                    {
                        // если вдруг это другой эмулятор то пробуем с ":"
                        string addressCOM = "COM" + i + ":";
                        UpdateCommSearchText(string.Format("Проверяем порт {0}", addressCOM));
                        int speed;
                        if (IsGPS(addressCOM, out speed))
                        {
                            SetGPSOptions(addressCOM, speed, false, false);
                            UpdateCommSearchText(string.Format("GPS данные поступают с {0}", addressCOM));
                            return;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(3000);
                            Application.DoEvents();
                        }
                    }

                    // Если не нашли то сбрасываем все наши варианты
                    SetGPSOptions("", 4800, false, false);
                }
                finally
                {
                    lock (sync_inSearchProcess)
                    {
                        inSearchProcess = false;
                    }
                }

                // Reached only when every pass failed, because each success returns inside the try
                // and skips this line. By then the options have been reset to no port, 4800 and
                // both modes off.
                UpdateCommSearchText("Поиск завершен - GPS-приёмник не обнаружен");
            }
            catch (Exception ex)
            {
                // Exceptions escaping the probe, including those raised through Invoke, are
                // reported here so they do not end the pool thread unhandled.
                ExceptionUtils.Process("Ошибка при поиске GPS-приёмника", ex);
            }
        }
        
        private delegate void StartGPSCommSearchDelegate();

        private delegate void UpdateCommSearchMessageDelegate(string message);

        /// <summary>
        /// Can be called from the worker or the UI thread. From the worker it calls itself again on
        /// the UI thread through a blocking Invoke, so the worker waits until the row text is set.
        /// </summary>
        private void UpdateCommSearchText(string message)
        {
            if (this.InvokeRequired)
            {
                UpdateCommSearchMessageDelegate d = new UpdateCommSearchMessageDelegate(UpdateCommSearchText);
                this.Invoke(d, new object[] { message });
                return;
            }

            this.List.Items[listIdSearchComm].Text = message;
        }

        /// <summary>
        /// Probes one port name with SerialDevice at each speed in turn, reading up to MAX_COMM raw
        /// strings per speed and stopping at the first one GPSPacketsFactory accepts. The output
        /// speed stays 4800 unless a match is found. Any exception ends the whole port check with
        /// false, so the remaining speeds are not tried. Example: for a receiver at 9600, the
        /// attempts at 115200 to 19200 fail their ten reads, then 9600 matches and is returned.
        /// </summary>
        private bool IsGPS(string addressCOM, out int baudrate)
        {
            baudrate = 4800;

            foreach(int speed in speeds)
            {
                try
                {
                    UpdateCommSearchText(string.Format("Проверяем {0}, скорость: {1}",
                                                       addressCOM, speed));
                    SerialDevice sd = new SerialDevice(addressCOM, speed);
                    sd.Connect();
                    for (int i = 0; i < MAX_COMM; i++)
                    {
                        string gpsString = sd.ReadGPSRawData();

                        UpdateCommSearchText(string.Format("Проверяем {0}, скорость: {1}, данные: {2}",
                                                           addressCOM, speed, gpsString));

                        if(GPSPacketsFactory.IsGPSString(gpsString))
                        {
                            baudrate = speed;
                            sd.Disconnect();
                            return true;
                        }
                    }
                    sd.Disconnect();
                    System.Threading.Thread.Sleep(1000);
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Same probe as IsGPS, but through SerialDeviceInternal, for the WinMobile pass.
        /// </summary>
        private bool IsGPSInternal(string addressCOM, out int baudrate)
        {
            baudrate = 4800;

            foreach (int speed in speeds)
            {
                try
                {
                    UpdateCommSearchText(string.Format("Проверяем {0}, скорость: {1}",
                                                       addressCOM, speed));
                    var sd = new SerialDeviceInternal(addressCOM, speed);
                    sd.Connect();
                    for (int i = 0; i < MAX_COMM; i++)
                    {
                        string gpsString = sd.ReadGPSRawData();

                        UpdateCommSearchText(string.Format("Проверяем {0}, скорость: {1}, данные: {2}",
                                                           addressCOM, speed, gpsString));

                        if (GPSPacketsFactory.IsGPSString(gpsString))
                        {
                            baudrate = speed;
                            sd.Disconnect();
                            return true;
                        }
                    }
                    sd.Disconnect();
                    System.Threading.Thread.Sleep(1000);
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Same probe through SerialDeviceWithExternalLib, which takes the port number instead of a
        /// name; unlike the other two, the output speed is 0 when nothing is found.
        /// </summary>
        private bool IsGPSNative(int comPort, out int baudrate)
        {
            baudrate = 0;

            foreach (int speed in speeds)
            {
                UpdateCommSearchText(string.Format("Проверяем COM{0}, скорость: {1}",
                                                       comPort, speed));
                try
                {
                    var device = new SerialDeviceWithExternalLib(comPort, speed);
                    device.Connect();
                    for (int i = 0; i < MAX_COMM; i++)
                    {
                        string gpsString = device.ReadGPSRawData();

                        UpdateCommSearchText(string.Format("Проверяем COM{0}, скорость: {1}, данные: {2}",
                                                            comPort, speed, gpsString));

                        if (GPSPacketsFactory.IsGPSString(gpsString))
                        {
                            baudrate = speed;
                            device.Disconnect();
                            return true;
                        }
                    }
                    device.Disconnect();
                    System.Threading.Thread.Sleep(1000);
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies a probe result to the page. When called from the worker it is marshalled to the
        /// UI thread with a blocking Invoke, so the list rows and checkboxes change only there. The
        /// port and speed setters act only when the row text differs.
        /// </summary>
        private void SetGPSOptions(string addressCOM, int speed, bool useCEMode, bool useWMMode)
        {
            if (this.InvokeRequired)
            {
                SetGPSOptionsDelegate d = new SetGPSOptionsDelegate(SetGPSOptions);
                this.Invoke(d, new object[] { addressCOM, speed, useCEMode, useWMMode });
                return;
            }

            CurrentGPSSource = addressCOM;
            CurrentBaudRate = speed.ToString();
            UseAlternativeCommConnectionCE = useCEMode;
            UseAlternativeCommConnection = useWMMode;
        }

        #endregion


        #region IOptionsGPSView Members

        /// <summary>
        /// Stored by reference and read only when the port row is clicked; a null list leaves just
        /// the not-set entry in the menu.
        /// </summary>
        private List<string> sources;
        public void SetAvalibleGPSSources(List<string> sources)
        {
            this.sources = sources;
        }

        /// <summary>
        /// Used the same way for the speed menu, where null gives a menu with no entries.
        /// </summary>
        private List<string> baudRates;
        public void SetAvalibleCommBaudRates(List<string> baudRates)
        {
            this.baudRates = baudRates;
        }

        /// <summary>
        /// The getter returns the raw field, so it may be null or empty where CommPort shows the
        /// not-set text.
        /// </summary>
        public string CurrentGPSSource
        {
            get
            {
                return commPort;
            }

            set
            {
                // Updates only when the row text differs, ignoring case, so a value equal to the
                // shown text leaves commPort untouched. Setting empty while the row shows the
                // not-set text does update, and the row then gets the getter's not-set text again.
                if (this.List.Items[listIdCommPort].Text != null && 
                    !this.List.Items[listIdCommPort].Text.Equals(value, StringComparison.CurrentCultureIgnoreCase))
                {
                    CommPort = value;
                    this.List.Items[listIdCommPort].Text = CommPort;
                    this.Canvas.OnInvalidate();
                }
            }
        }

        /// <summary>
        /// Reads and writes only the row text; the baudRate field behind BaudRate is not changed,
        /// so after a search the two can differ.
        /// </summary>
        public string CurrentBaudRate
        {
            get
            {
                return this.List.Items[listIdBaudRate].Text;
            }

            set
            {
                if (this.List.Items[listIdBaudRate].Text != null && 
                    !this.List.Items[listIdBaudRate].Text.Equals(value, StringComparison.CurrentCultureIgnoreCase))
                {
                    this.List.Items[listIdBaudRate].Text = value;
                    this.Canvas.OnInvalidate();
                }
            }
        }

        public bool UseAlternativeCommConnection
        {
            get
            {
                // Returns false before FillListItems has added rows, which is also the value
                // FillListItems sees when it builds this checkbox.
                return List.Items.Count > 0 ? ((OwnerDrawListItem_CheckedValue)List.Items[listIdAlternativeComm]).IsChecked : false;
            }

            set
            {
                // The change check reads the checkbox through the getter.
                if (UseAlternativeCommConnection != value)
                {
                    ((OwnerDrawListItem_CheckedValue)List.Items[listIdAlternativeComm]).IsChecked = value;
                }
            }
        }

        public bool UseAlternativeCommConnectionCE
        {
            get
            {
                return List.Items.Count > 0 ? ((OwnerDrawListItem_CheckedValue)List.Items[listIdAlternativeCommCE]).IsChecked : false;
            }

            set
            {
                // Writes only on a real change, comparing through the getter in the same way as
                // the WinMobile checkbox property.
                if (UseAlternativeCommConnectionCE != value)
                {
                    ((OwnerDrawListItem_CheckedValue)List.Items[listIdAlternativeCommCE]).IsChecked = value;
                }
            }
        }

        #endregion

    }
}
