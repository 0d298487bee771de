/*
 * Builds the sound-signal section of the options screen as one owner-drawn list of 31 rows: a
 * master switch, a file row and a volume row for new orders, then a checkbox row and a file row
 * for each of 14 events. The settings are not kept in fields; every IOptionsNewOrder getter and
 * setter reads or writes the matching list row directly, using row ids that also serve as
 * positions in List.Items. FillListItems must therefore run before any of these accessors is used.
 * Clicking a file row opens a menu of .wav files found in the program folder and stores the chosen
 * name in that row. A change to any row is forwarded as a single OnChangedNewOrderSignal event.
 */
using System;
using System.Collections.Generic;

using GlobalTypes;

using ClientTypesWM.BaseControls;
using ClientTypesWM.Forms;
using GlobalTypesWM;
using VelsaLix.Terminals;
using ClientTypesWM;
using System.IO;

namespace Max.ViewRepresentersForStates.Views.Options
{
    /// <summary>
    /// Параметры: подача сигнала при появлении нового заказа
    /// </summary>
    public class OptionsNewOrder : OptionsPart, IOptionsNewOrder
    {
        /// <summary>
        /// Cписок имен файлов для проигрывания при появлении нового заказа
        /// </summary>
        private List<ButtonsListItem> avalibleFiles = new List<ButtonsListItem>();

        /// <summary>
        /// Инициализирован ли список имен доступных звуковых файлов
        /// </summary>
        private bool isInitAvalibleFiles = false;

        /// <summary>
        /// Row ids are also positions in List.Items, and this one keeps the default 0. Rows 0, 1
        /// and 2 hold the master switch, the new-order file and the volume. For signal n the
        /// checkbox row is 2n+1 and the file row is 2n+2, so signal 1 uses 3 and 4 and signal 14
        /// uses 29 and 30.
        /// </summary>
        private int listIdPlaySound;
        private int listIdSoundFileName = 1;
        private int listIdSoundVolume = 2;
        private int listIdPlaySound1 = 3;
        private int listIdSoundFileName1 = 4;
        private int listIdPlaySound2 = 5;
        private int listIdSoundFileName2 = 6;
        private int listIdPlaySound3 = 7;
        private int listIdSoundFileName3 = 8;
        private int listIdPlaySound4 = 9;
        private int listIdSoundFileName4 = 10;
        private int listIdPlaySound5 = 11;
        private int listIdSoundFileName5 = 12;
        private int listIdPlaySound6 = 13;
        private int listIdSoundFileName6 = 14;
        private int listIdPlaySound7 = 15;
        private int listIdSoundFileName7 = 16;
        private int listIdPlaySound8 = 17;
        private int listIdSoundFileName8 = 18;
        private int listIdPlaySound9 = 19;
        private int listIdSoundFileName9 = 20;
        private int listIdPlaySound10 = 21;
        private int listIdSoundFileName10 = 22;
        private int listIdPlaySound11 = 23;
        private int listIdSoundFileName11 = 24;
        private int listIdPlaySound12 = 25;
        private int listIdSoundFileName12 = 26;
        private int listIdPlaySound13 = 27;
        private int listIdSoundFileName13 = 28;
        private int listIdPlaySound14 = 29;
        private int listIdSoundFileName14 = 30;

        /// <summary>
        /// Конструктор
        /// </summary>
        public OptionsNewOrder()
        {
        }

        /// <summary>
        /// Заполнить список пунктами
        /// </summary>
        /// <param name="list"></param>
        protected override void FillListItems(OwnerDrawList list)
        {
            // Rows are appended to the list that is passed in, but the lookups below use
            // this.List.Items by position. They find the right rows only when this.List is that
            // same list and it was empty before, so that id n ends up at index n.
            List<OwnerDrawListItem> items = list.Items;
            List<OwnerDrawListItem> newItems = new List<OwnerDrawListItem>();

            // The master switch starts unchecked, while each per-event checkbox below starts
            // checked and each file row starts with an empty name.
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound.ToString(),
                                                            "Подать сигналы", false));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName.ToString(),
                                                          "Проиграть файл", ""));
            newItems.Add(new OwnerDrawListItem_ProgressValue(listIdSoundVolume.ToString(),
                                                          "Громкость сигнала", 0, 5));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound1.ToString(),
                                                            "Новый заказ", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName1.ToString(),
                                                          "Новый заказ (файл)", ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound2.ToString(),
                                                            "Новый заказ - автоназначение",
                                                            true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName2.ToString(),
                                                          "файл", ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound3.ToString(),
                                                            "Сообщение", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName3.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound4.ToString(),
                                                            "Опоздание", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName4.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound5.ToString(),
                                                            "Пропала связь с сервером", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName5.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound6.ToString(),
                                                            "Восстановилась связь с сервером",
                                                            true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName6.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound7.ToString(),
                                                            "Пропала связь со спутниками", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName7.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound8.ToString(),
                                                            "Восстановилась связь со спутниками",
                                                            true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName8.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound9.ToString(),
                                                            "Назначена бронь", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName9.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound10.ToString(),
                                                            "Необходимо пополнить баланс", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName10.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound11.ToString(),
                                                            "Баланс отрицательный", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName11.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound12.ToString(),
                                                            "Поощрение", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName12.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound13.ToString(),
                                                            "Наказание", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName13.ToString(), "файл",
                                                          ""));
            newItems.Add(new OwnerDrawListItem_CheckedValue(listIdPlaySound14.ToString(),
                                                            "Призовая поездка", true));
            newItems.Add(new OwnerDrawListItem_NamedValue(listIdSoundFileName14.ToString(), "файл",
                                                          ""));
            // All 31 rows are added in one call, in id order, which keeps each row's position
            // equal to its id.
            items.AddRange(newItems);

            // подписка на события изменения пунктов ListItems - общая для всех элементов списка с последующей обработкой
            // отдельно для каждого элемента
            this.List.Items[listIdPlaySound].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundVolume].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound1].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound2].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound3].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound4].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound5].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound6].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound7].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound8].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound9].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound10].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound11].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound12].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound13].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdPlaySound14].OnChanged += new EventHandler(listItem_OnChanged);

            // File rows are subscribed separately from their checkboxes. Together with the block
            // above, all 31 rows end up wired to the same handler.
            this.List.Items[listIdSoundFileName1].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName2].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName3].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName4].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName5].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName6].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName7].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName8].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName9].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName10].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName11].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName12].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName13].OnChanged += new EventHandler(listItem_OnChanged);
            this.List.Items[listIdSoundFileName14].OnChanged += new EventHandler(listItem_OnChanged);
        }

        /// <summary>
        /// Возникает при изменении значения любого пункта списка
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listItem_OnChanged(object sender, EventArgs e)
        {
            // Sender and arguments are dropped, so subscribers learn only that some sound setting
            // changed and must read the values back through the getters.
            RaiseChangedNewOrderSignal();
        }

        /// <summary>
        /// Имена файлов доступных для проигрывания при поступлении нового заказа
        /// </summary>
        List<ButtonsListItem> AvalibleFiles
        {
            get
            {
                // The list is built once, on first access, and cached. A .wav file added to the
                // folder later will not appear in the menu until a new instance is created.
                if (isInitAvalibleFiles == false)
                {
                    // Entry "0" is the "not set" choice. OnClickListItem treats that id as a
                    // request to clear the file name.
                    avalibleFiles.Add(new ButtonsListItem(((int)0).ToString(), "Не задан"));
                    // поиск файлов в папке с программой
                    DirectoryInfo dlr = new DirectoryInfo(PlatformUtils.GetAppPath());
                    // Only the top level of the application folder is searched, and only for the
                    // *.wav pattern.
                    FileInfo[] fileInfos = dlr.GetFiles("*.wav");
                    if (fileInfos !=null && fileInfos.Length >0)
                    {
                        // Files get ids from 1 upward in the order GetFiles returns them, so the
                        // entry with id n sits at position n. This is what lets OnClickListItem
                        // use int.Parse(itemId) as an index. For example, with a.wav and b.wav, id
                        // "2" maps to position 2, which is b.wav.
                        int index = 1;
                        foreach (FileInfo fileName in fileInfos)
                        {
                            string id = index.ToString();
                            avalibleFiles.Add(new ButtonsListItem(id, fileName.Name));
                            index++;
                        }
                    }
                    // The flag is set only after the list is filled, so later reads return the
                    // cached list without scanning the folder again.
                    isInitAvalibleFiles = true;
                }
                return avalibleFiles;
            }
        }

        /// <summary>
        /// Обработка щелчка мыши (выбора) по пункту списка
        /// </summary>
        protected override void OnClickListItem(OwnerDrawListItem selectedItem)
        {
            // Any exception from the menu, from parsing the id or from reading the folder is
            // passed to ClientExceptionUtils.Process rather than leaving this handler.
            try
            {
                // событие попадания в пункт, где выводится имя файла
                if (selectedItem.Id.Equals(listIdSoundFileName.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    if (AvalibleFiles.Count == 0)
                    {
                        MessageForm.ShowDlg(HostForm, "В папке с программой отсутствуют звуковые (\"*.wav\") файлы");
                        return;
                    }
                    //Выбор файла
                    string itemId = ButtonsMenuForm.ShowDlg(this, 7, Program.taxiClientController.Options, this.AvalibleFiles);
                    // Focus is returned to this view after the modal file menu closes.
                    this.Focus();
                    // A null or empty result means the menu was closed without a choice, and the
                    // stored file name is left unchanged.
                    if (!String.IsNullOrEmpty(itemId))
                    {
                        if (itemId == ((int)0).ToString())
                        {
                            this.SoundFileNameForNewOrder = "";
                        }
                        else
                        {
                            // The id is parsed back to a position in AvalibleFiles. For example,
                            // "1" picks the first .wav file found.
                            this.SoundFileNameForNewOrder = ((AvalibleFiles[int.Parse(itemId)] as ButtonsListItem).Text);
                        }
                    }
                }
                else
                {
                    // The value 1 is only a starting value. It is used only if the loop below
                    // matches a file row and overwrites it.
                    bool bHasItem = false;
                    byte signal = 1;
                    // Maps a clicked file row back to its signal: id 4+2i gives signal i+1. For
                    // example, id 8 gives signal 3. The loop checks ids 4 to 30.
                    for (int i = 0; i < 14; ++i)
                    {
                        if (selectedItem.Id.Equals((listIdSoundFileName1 + 2 * i).ToString(),
                                                                     StringComparison.OrdinalIgnoreCase))
                        {
                            bHasItem = true;
                            signal = (byte)(i + 1);
                            break;
                        }
                    }
                    if (!bHasItem)
                    {
                        // Clicks on checkbox or volume rows leave here without opening a menu and
                        // without refreshing the list.
                        return;
                    }
                    if (AvalibleFiles.Count == 0)
                    {
                        MessageForm.ShowDlg(HostForm, "В папке с программой отсутствуют звуковые (\"*.wav\") файлы");
                        return;
                    }
                    //Выбор файла
                    string itemId = ButtonsMenuForm.ShowDlg(this, 7, Program.taxiClientController.Options, this.AvalibleFiles);
                    this.Focus();
                    if (!String.IsNullOrEmpty(itemId))
                    {
                        if (itemId == ((int)0).ToString())
                        {
                            // Choosing "not set" stores an empty string, the same value the row
                            // starts with.
                            this.SetSignalFile(signal, String.Empty);
                        }
                        else
                        {
                            // SetSignalFile refreshes and repaints only when the name actually
                            // changes. The refresh after this if-block runs in every case.
                            this.SetSignalFile(signal, ((AvalibleFiles[int.Parse(itemId)] as ButtonsListItem).Text));
                        }
                    }
                }
                // The refresh and repaint run after every file-row click that gets this far,
                // including when the menu was cancelled.
                UpdateListContent();
                Canvas.OnInvalidate();
            }
            catch (Exception ex)
            {
                ClientExceptionUtils.Process("Ошибка при выборе фала, который следует проигрывать при поступлении нового заказа", ex);
            }
        }

        /// <summary>
        /// Обновить содержимое списка
        /// </summary>
        private void UpdateListContent()
        {
            // UpdateItem finds rows by their string id, while Items is indexed by position. Both
            // refer to the same row because each id equals its position.
            this.List.UpdateItem(this.listIdPlaySound.ToString(), this.List.Items[listIdPlaySound].Text);
            this.List.UpdateItem(this.listIdSoundFileName.ToString(), this.SoundFileNameForNewOrder);
            this.List.UpdateItem(this.listIdSoundVolume.ToString(), this.List.Items[listIdSoundVolume].Text);
            for (int i = 0; i < 14; ++i)
            {
                // i runs 0 to 13, so the pairs with ids 3 to 30 are refreshed. Signal i+1 is read
                // for the file row.
                this.List.UpdateItem((this.listIdPlaySound1 + 2 * i).ToString(), this.List.Items[listIdPlaySound1 + 2 * i].Text);
                this.List.UpdateItem((this.listIdSoundFileName1 + 2 * i).ToString(),this.GetSignalFile((byte)(i + 1)));
            }
        }

        #region IOptionsNewOrder
        /// <summary>
        /// Проигрывать голосом выбранные сигналы
        /// </summary>
        public bool IsExecSignal(byte signal)
        {
            // Signal maps to its checkbox row as 3 + (signal - 1) * 2, so 1 gives row 3 and 14
            // gives row 29. Valid signals are 1 to 14, the range FillListItems creates.
            return (this.List.Items[listIdPlaySound1 + (signal - 1) * 2] as OwnerDrawListItem_CheckedValue).IsChecked;
        }
        public void SetExecSignal(byte signal, bool value)
        {
            // новое значение принято в работу 
            if ((this.List.Items[listIdPlaySound1 + (signal - 1) * 2] as OwnerDrawListItem_CheckedValue).IsChecked != value)
            {
                (this.List.Items[listIdPlaySound1 + (signal - 1) * 2] as OwnerDrawListItem_CheckedValue).IsChecked = value;
                // Refresh and repaint happen only when the value actually changes. Setting the
                // value that is already stored does nothing.
                UpdateListContent();
                Canvas.OnInvalidate();
            }
        }
        /// <summary>
        /// Файл с именем которого будет отображен при поступлеине сигнала
        /// </summary>
        public string GetSignalFile(byte signal)
        {
            // The file row is the one right after the checkbox, so signal 1 reads row 4 and signal
            // 14 reads row 30.
            return (this.List.Items[listIdPlaySound1 + (signal - 1) * 2 + 1] as OwnerDrawListItem_NamedValue).Text;
        }
        public void SetSignalFile(byte signal, string value)
        {
            // новое значение принято в работу 
            if ((this.List.Items[listIdPlaySound1 + (signal - 1) * 2 + 1] as OwnerDrawListItem_NamedValue).Text != value)
            {
                (this.List.Items[listIdPlaySound1 + (signal - 1) * 2 + 1] as OwnerDrawListItem_NamedValue).Text = value;
                // As with the checkbox setter, only a real change to the name triggers the refresh
                // and repaint.
                UpdateListContent();
                Canvas.OnInvalidate();
            }
        }
        /// <summary>
        /// Проигрывать признак поступления нового заказа
        /// </summary>
        public bool PlaySoundOnNewOrder
        {
            get
            {
                // Reads row 0, the master switch. It starts unchecked in FillListItems.
                return (this.List.Items[listIdPlaySound] as OwnerDrawListItem_CheckedValue).IsChecked;
            }
            set
            {
                // новое значение принято в работу 
                if ((this.List.Items[listIdPlaySound] as OwnerDrawListItem_CheckedValue).IsChecked != value)
                {
                    (this.List.Items[listIdPlaySound] as OwnerDrawListItem_CheckedValue).IsChecked = value;
                    // The refresh redraws every row, not just the master switch.
                    UpdateListContent();
                    Canvas.OnInvalidate();
                }
            }
        }
        /// <summary>
        /// Файл с именем которого будет отображен при поступлеине нового заказа
        /// </summary>
        public string SoundFileNameForNewOrder
        {
            get
            {
                // Reads row 1. An empty string means no file has been chosen for new orders.
                return (this.List.Items[listIdSoundFileName] as OwnerDrawListItem_NamedValue).Text;
            }
            set
            {
                // новое значение принято в работу 
                if ((this.List.Items[listIdSoundFileName] as OwnerDrawListItem_NamedValue).Text != value)
                {
                    (this.List.Items[listIdSoundFileName] as OwnerDrawListItem_NamedValue).Text = value;
                    // Setting the same name again is ignored, so OnClickListItem can assign a
                    // value without checking it first.
                    UpdateListContent();
                    Canvas.OnInvalidate();
                }
            }
        }
        /// <summary>
        /// Громкость звукового сигнала о появлении нового заказа
        /// </summary>
        public int SoundVolumeForNewOrder
        {
            get
            {
                // The volume is kept only in the progress row and is read from it each time.
                return (this.List.Items[listIdSoundVolume] as OwnerDrawListItem_ProgressValue).Value;
            }
            set
            {
                if ((this.List.Items[listIdSoundVolume] as OwnerDrawListItem_ProgressValue).Value != value)
                {
                    (this.List.Items[listIdSoundVolume] as OwnerDrawListItem_ProgressValue).Value = value;
                    // Writing the volume follows the same rule: only a real change refreshes and
                    // repaints.
                    UpdateListContent();
                    Canvas.OnInvalidate();
                }
            }
        }
        /// <summary>
        /// Допустимый максимум значения громкости звукового сигнала о появлении нового заказа
        /// </summary>
        public int SoundVolumeForNewOrderMax
        {
            // This property can only be set. It changes just the row's maximum and repaints. The
            // current Value is not adjusted here, and UpdateListContent is not called.
            set
            {
                if ((this.List.Items[listIdSoundVolume] as OwnerDrawListItem_ProgressValue).MaxValue != value)
                {
                    (this.List.Items[listIdSoundVolume] as OwnerDrawListItem_ProgressValue).MaxValue = value;
                    Canvas.OnInvalidate();
                }
            }
        }
        /// <summary>
        /// Событие изменения параметров звуковых сигналов
        /// </summary>
        public event EventHandler OnChangedNewOrderSignal;
        /// <summary>
        /// Возникло событие изменения параметров звуковых сигналов
        /// </summary>
        private void RaiseChangedNewOrderSignal()
        {
            // With no subscribers the event field is null, so nothing is raised.
            if (OnChangedNewOrderSignal != null)
            {
                OnChangedNewOrderSignal(this, EventArgs.Empty);
            }
        }
        #endregion IOptionsNewOrder
    }
}
