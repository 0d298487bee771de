/*
 * Keeps an in-memory table of terminal resources keyed by resource id, guarded by one lock object.
 * The first read loads it lazily: built-in Russian fallback strings go in first, then each line of
 * the resources file replaces the entry with the same id. Items received later are merged in
 * through AddResources. That method also writes the whole table back to the file and, when the
 * strings-hash item arrives, starts the server connection. Missing ids yield an empty string, null
 * or a caller-supplied default rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using TaxiGlobalTypes.DriverTerminals;
using GlobalTypesWM;
using Max.Controls;
using VelsaLix.Terminals;

namespace Max.Resources
{
    /// <summary>
    /// Класс с функциями для работы со строковыми ресурсами политики
    /// </summary>
    public static class ResourceStorage
    {
        #region static

        /// <summary>
        /// Returns the live dictionary itself, not a copy; every method below touches it only while
        /// holding syncObj.
        /// </summary>
        public static Dictionary<TerminalResourceItemIds, ResourceItemHandler> ResourceCache
        {
            get
            {
                return resourceCache;
            }
        }

        /// <summary>
        /// One entry per id: every insert first removes any existing entry, so a later source
        /// replaces an earlier one instead of making Dictionary.Add throw on a duplicate key.
        /// </summary>
        static Dictionary<TerminalResourceItemIds, ResourceItemHandler> resourceCache = new Dictionary<TerminalResourceItemIds, ResourceItemHandler>();
        /// <summary>
        /// Lock for the cache and the init flag. Monitor locks are reentrant, so methods that
        /// already hold it may call LoadResources, which takes it again.
        /// </summary>
        static object syncObj = new object();
        /// <summary>
        /// Set once loading has been attempted, whether it succeeded or not; nothing in this class
        /// resets it, so the file is read at most once.
        /// </summary>
        static bool isInitResources = false;

        /// <summary>
        /// Relative path used both for loading and for saving; because it is a public mutable
        /// field, it must be set before the first read to affect loading.
        /// </summary>
        public static string FILE_NAME = "resources.dat";
        #endregion

        #region private methods

        /// <summary>
        /// Fallback texts, inserted before the file is read so that any id also present in the file
        /// is overwritten by the file's value.
        /// </summary>
        private static void SetDefaults()
        {
			AddStringInternal(TerminalResourceItemIds.TX_IDSS_OPTIONS_NETWORK_LOGIN, "Логин");
			AddStringInternal(TerminalResourceItemIds.TX_IDSS_OPTIONS_NETWORK_PASSWORD, "Пароль");
			AddStringInternal(TerminalResourceItemIds.TX_IDSS_OPTIONS_NETWORK_SERVERS, "Сервер");
			AddStringInternal(TerminalResourceItemIds.TX_IDSS_OPTIONS_FORM, "Настройки");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_COMMAND_EXIT, "Выйти");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_COMMAND_CONNNECT, "Подключиться");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_CONN_ERR_UNKNOWNPACKET, "Ошибка подключения к серверу. Пришёл не ожидаемый пакет.");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_CONN_ERR_NOACCESS, "Подключение запрещено. Возможно, необходимо дать разрешение программе на доступ к сети.");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_CONN_ERR, "Ошибка подключения к серверу");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_CONN_ERR_NEED_RESET, "Не удаётся подключиться к серверу.\nДля того, чтобы выполнить подключение к резервному серверу на некоторых моделях телефонов требуется перезапуск программы.\n\nЗакрыть программу?");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_COMMAND_YES, "Да");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_COMMAND_NO, "Нет");
            AddStringInternal(TerminalResourceItemIds.TX_ID_STR_COMMAND_OK, "OK");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_LOADING, "Загрузка");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_ERROR, "Ошибка");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_ERR_CODE_7, "Не задан логин/пароль");
			AddStringInternal(TerminalResourceItemIds.TX_ID_STR_COMMAND_CANCEL, "Отмена");
			   
        }

        /// <summary>
        /// Stores the text as UTF-8 bytes typed TextUTF8, with the hash computed over those same
        /// bytes, replacing any entry for the id.
        /// </summary>
        private static void AddStringInternal(TerminalResourceItemIds idResource, string value)
        {
            lock (syncObj)
            {
                RemoveExistingKey(idResource);
                resourceCache.Add(idResource, new ResourceItemHandler((short)idResource) { Type = ResourceItemType.TextUTF8, 
                    RawData = Encoding.UTF8.GetBytes(value), 
                    DataHash = ResourceItemHandler.Hash(Encoding.UTF8.GetBytes(value))});
            }
        }

        /// <summary>
        /// Callers hold syncObj; removing first turns the Add that follows into a replace.
        /// </summary>
        private static void RemoveExistingKey(TerminalResourceItemIds key)
        {
            if (resourceCache.ContainsKey(key))
                resourceCache.Remove(key);
        }

        private static void LoadResources()
        {
            lock (syncObj)
            {
                if (!isInitResources)
                {
                    try
                    {
                        // Clearing first means that after loading the table holds exactly the
                        // defaults plus the file's entries.
                        ResourceCache.Clear();
                        SetDefaults();
                        
                        using (StreamReader reader = new StreamReader(FILE_NAME, Encoding.UTF8))
                        {
                            while (!reader.EndOfStream)
                            {
                                string line = reader.ReadLine();
                                // Lines beginning with ';' are comments, such as the two header
                                // lines SafeSave writes, and blank lines are skipped; each other
                                // line is parsed into one item.
                                if (!line.StartsWith(";") && !string.IsNullOrEmpty(line))
                                {

                                    ResourceItemHandler item = new ResourceItemHandler(line);
                                    RemoveExistingKey((TerminalResourceItemIds)item.Id);
                                    ResourceCache.Add((TerminalResourceItemIds)item.Id, item);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A missing file or a line that fails to parse is only reported, and the
                        // entries added before the failure stay. With no file, for example, the
                        // table ends up holding just the defaults.
                        ExceptionUtils.Process("Ошибка при загрузке ресурсов", ex);
                    }
                    finally
                    {
                        // Set in finally so that a failed load is not retried on every lookup.
                        isInitResources = true;
                    }
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Rewrites the whole file from the current table: two ';' header lines, then one
        /// GetAsString line per entry in dictionary order. Errors are reported, not thrown.
        /// </summary>
        public static void SafeSave()
        {
            lock (syncObj)
            {
                try
                {
                    List<string> needToSave = new List<string>();

                    //---Комментарии
                    needToSave.Add(";Файл с ресурсами");
                    needToSave.Add(";Формат строки: id ресурса;тип ресурса;бинарное представление данных ресурса;хэш");

                    //---Строковые ресурсы
                    foreach (KeyValuePair<TerminalResourceItemIds, ResourceItemHandler> kvp in ResourceCache)
                    {
                        needToSave.Add(kvp.Value.GetAsString());
                    }

                    //---Сохраняем
                    StreamWriter writer = new StreamWriter(ResourceStorage.FILE_NAME, false, Encoding.UTF8);

                    writer.AutoFlush = true;

                    using (writer)
                    {
                        foreach (string str in needToSave)
                            writer.WriteLine(str);
                    }
                }
                catch (Exception ex)
                {
                    ClientTypesWM.ClientExceptionUtils.Process("Ошибка при сохранении ресурсов", ex);
                }
            }
        }

        /// <summary>
        /// Builds an item from raw parts, casting the short id to the enum, and replaces any entry
        /// with that id; the hash byte is stored as given, not recomputed.
        /// </summary>
        public static void AddResource(short id, byte type, byte hash, byte[] rawData)
        {
            lock (syncObj)
            {
                RemoveExistingKey((TerminalResourceItemIds)id);
                ResourceCache.Add((TerminalResourceItemIds)id,
                    new ResourceItemHandler(id) { Type = (ResourceItemType)type, RawData = rawData, DataHash = hash });
            }
        }

        public static void AddResource(ResourceItemHandler item)
        { 
            lock (syncObj)
            {
                RemoveExistingKey((TerminalResourceItemIds)item.Id);
                ResourceCache.Add((TerminalResourceItemIds)item.Id, item);
            }
        }

        /// <summary>
        /// Получает строковый ресурс
        /// </summary>
        /// <param name="idString">ID ресурса</param>
        /// <returns>Строковый ресурс</returns>
        public static string GetString(TerminalResourceItemIds idString)
        {
            // Triggers the one-time load on first use; LoadResources checks the flag again under
            // the lock, so concurrent first callers load only once.
            if (!isInitResources)
                LoadResources();

            lock(syncObj)
            {
                // An unknown id gives an empty string rather than an exception.
                if (!ResourceCache.ContainsKey(idString))
                    return string.Empty;
                return ResourceCache[idString].GetValue_String();
            }
        }

        /// <summary>
        /// Получает ресурс, содержащий строку логической политики
        /// </summary>
        /// <param name="idResource">ID ресурса</param>
        /// <returns></returns>
        public static ResourceItemHandler GetResourceItem(TerminalResourceItemIds idResource)
        {
            if (!isInitResources)
                LoadResources();

            lock (syncObj)
            {
                // Returns null for an unknown id, so callers must check the result.
                if (!ResourceCache.ContainsKey(idResource))
                    return null;
                return ResourceCache[idResource];
            }
        }

        /// <summary>
        /// True once the strings-hash resource exists and decodes to a positive integer; a missing
        /// entry falls back to 0 and gives false.
        /// </summary>
        public static bool IsLoadedInitialStrings()
        {
            lock (syncObj)
            {
                LoadResources();
                return ResourceStorage.TryGetIntValue(TerminalResourceItemIds.TX_ID_SYSSTR_LOADED_STRINGS_HASH, 0) > 0;
            }
        }

        /// <summary>
        /// Loads on demand, which does nothing after the first time, then decodes the entry as
        /// Int32. defaultValue is returned only when the id is absent.
        /// </summary>
        public static int TryGetIntValue(TerminalResourceItemIds idValue, int defaultValue)
        {
            lock (syncObj)
            {
                LoadResources();
                if (!ResourceCache.ContainsKey(idValue))
                    return defaultValue;
                return ResourceCache[idValue].GetValue_Int32();
            }
        }

        /// <summary>
        /// Добавляет список ресурсов в хранилище
        /// </summary>
        /// <param name="resources"></param>
        public static void AddResources(List<ResourceItemHandler> resources)
        {
            // PNG items go to the image factory and are not cached here; all other items replace
            // cache entries.
            foreach (ResourceItemHandler item in resources)
            {
                if (item.Type == ResourceItemType.ImagePNG)
                    ExternalImageFactory.StoreImageResource(item);
                else
                {
                    AddResource(item);

                    // The strings-hash item ends processing: the table is saved, the controller
                    // connects, and any items after it in the list are neither stored nor saved.
                    // For the list [A, hash, B], A and the hash are kept and B is dropped.
                    if (item.Id == (short)TerminalResourceItemIds.TX_ID_SYSSTR_LOADED_STRINGS_HASH)
                    {
                        SafeSave();

                        Program.taxiClientController.ConnectToServer();
                        
                        return;
                    }
                }
            }
            // Reached only when the list held no strings-hash item; an empty list still rewrites
            // the file from the current table.
            SafeSave();
        }

        #endregion
    }
}
