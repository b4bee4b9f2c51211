using System;
using System.Collections.Generic;
using System.Threading;

namespace cz.ralnoria.telvator.pkcs11
{
    /// <summary>
    /// Струкрура-элемент возвращаемая при обходе регистра инстанциированных объектов, созданных Pkcs11ObjectClass и хранимых в конкретном слоту.
    /// </summary>
    public struct TokenObjectCollectorElement<UserObjectClass>
    {
        private ulong slotId;
        private UserObjectClass tokenObject;

        /// <summary>
        /// Идентификатор слота в котором был экземпляр read-only
        /// </summary>
        public ulong SlotId { get { return this.slotId; } }

        /// <summary>
        /// Экземпляр объекта полученного из слота
        /// </summary>
        public UserObjectClass TokenObject { get { return this.tokenObject; } }

        internal TokenObjectCollectorElement(ulong slotId, UserObjectClass tokenObject)
        {
            this.slotId = slotId;
            this.tokenObject = tokenObject;
        }
    }
   
    /// <summary>
    /// Инстанция TokenObjectCollector создается для определенного типа класса который соотвествует Pkcs11 объекту.
    /// Помимо основных обязанностей ведет регистр экзмепляров read-only инстанций объекта
    /// созданных методом CreateUserObjectInstanceProc.
    /// Регистр индексируется SlotId.
    /// Регистрационный список слота ассоциирован с карточкой или токеном который был вставлен в этот слот.
    /// Регистр инстанциируемых объектов освобождает память при извлечении карточки или токена из ассоциируемого слота.
    /// При вставке карточки или токена в слот инстанциирует объекты найденные в указанном слоту.
    /// Объекты создаются с помощью вызова делегата CreateUserObjectInstanceProc с параметрами Pkcs11ObjectClass и Slot.
    /// </summary>
    public class TokenObjectCollector<Pkcs11ObjectClass, UserObjectClass> : System.Collections.IEnumerable, 
        System.Collections.Generic.IEnumerable<TokenObjectCollectorElement<UserObjectClass>>
        where Pkcs11ObjectClass : Pkcs11Object
    {
        /// <summary>
        /// Регистратор экзмепляров read-only объектов.
        /// Ключем является идентификатор слота а значение список экземпляров read-only объектов имеющихся в
        /// этом слоту.
        /// </summary>
        private Dictionary<ulong, List<UserObjectClass>> objectsInSlots;

        private readonly object objectsInSlotsLock = new object();

        private SlotEventHandler handlerCardInserted;
        private SlotEventHandler handlerCardRemoved;
        private SlotEventMonitor slotMonitor;
        private Pkcs11Module pkcsModule;

        /// <summary>
        /// Событие изменения состояния валидности регистратора инстанциированных объектов.
        /// Изменение состояния может произойти из-за обновления карточки или токена, ее удаления или
        /// вставки новой карточки в слот.
        /// Аргумент cardIsBusy устанавливается в TRUE когда регистратор объетов еще не готов для работы.
        /// Аргумент cardIsBusy устанавливается в FALSE когда регистратор объетов готов для работы.
        /// </summary>
        public event CardStateChangedEventHandler CardStateChanged;

        public delegate void CardStateChangedEventHandler(object sender, bool cardIsBusy);   

        /// <summary>
        /// Фабрика создания объекта целевого пользовательского класса по найденному Pkcs11 объекту и слоту.
        /// </summary>
        public delegate UserObjectClass CreateUserObjectInstanceProc(Pkcs11ObjectClass pkcsObject, Slot slot);

        /// <summary>
        /// Subscribed in the constructor so CardStateChanged is never null and can be raised
        /// without a null check.
        /// </summary>
        private void EmptyHandler(object sender, bool cardIsBusy)
        {
        }

        /// <param name="createUserObjectInstance">
        /// Метод принимающий инстанцированный объект Pkcs11Object и возвращающий объект
        /// соответствующего класса которые содержит код обработки PKI объекта.
        /// </param>    
        public TokenObjectCollector(CreateUserObjectInstanceProc createUserObjectInstance)
        {
            this.createUserObjectInstance = createUserObjectInstance;
            if (createUserObjectInstance == null)
            {
                throw new ArgumentNullException("createUserObjectInstance");
            }
            this.objectsInSlots = new Dictionary<ulong, List<UserObjectClass>>();
            // Without this no-op subscriber, raising CardStateChanged with no listeners would
            // throw NullReferenceException.
            this.CardStateChanged += this.EmptyHandler;

            // Определение типа PKCS поиска по атрибуту CKA_CLASS.
            if (typeof(CertificateObject).IsAssignableFrom(typeof(Pkcs11ObjectClass))) { this.pkcsObjectClass = ObjectClass.CERTIFICATE; }
            if (typeof(PublicKeyObject).IsAssignableFrom(typeof(Pkcs11ObjectClass))) { this.pkcsObjectClass = ObjectClass.PUBLIC_KEY; }
            if (typeof(PrivateKeyObject).IsAssignableFrom(typeof(Pkcs11ObjectClass))) { this.pkcsObjectClass = ObjectClass.PRIVATE_KEY; }
            if (typeof(DataObject).IsAssignableFrom(typeof(Pkcs11ObjectClass))) { this.pkcsObjectClass = ObjectClass.DATA; }
        }

        /// <summary>
        /// Фабрика создания объекта целевого пользовательского класса.
        /// </summary>
        private CreateUserObjectInstanceProc createUserObjectInstance;

        /// <summary>
        /// Класс Pkcs11 объекта
        /// </summary>
        private ObjectClass pkcsObjectClass;

        /// <summary>
        /// Инициализация сборщика.
        /// </summary>
        /// <param name="pkcsModule">C_ модуль</param>
        /// <param name="slotMonitor">Поллер смарт карт</param>
        public void Init(Pkcs11Module pkcsModule, SlotEventMonitor slotMonitor)
        {
            // Установка событий смарткарт монитора.
            this.handlerCardInserted = new SlotEventHandler(this.OnCardInserted);
            this.handlerCardRemoved = new SlotEventHandler(this.OnCardRemoved);
            this.slotMonitor = slotMonitor;
            slotMonitor.CardInserted += this.handlerCardInserted;
            slotMonitor.CardRemoved += this.handlerCardRemoved;
            this.pkcsModule = pkcsModule;

            // Cards already present are read on a background thread, so the register may still be
            // empty right after Init returns.
            new Thread(new ThreadStart(this.ReadAlreadyPresentCards)).Start();
        }

        /// <summary>
        /// Only detaches the monitor handlers; objects already in the register stay until cards are
        /// removed. Calling it twice is harmless because the handlers are set to null.
        /// </summary>
        public void Done()
        {
            if (this.handlerCardInserted != null)
            {
                this.slotMonitor.CardInserted -= this.handlerCardInserted;
                this.handlerCardInserted = null;
            }

            if (this.handlerCardRemoved != null)
            {
                this.slotMonitor.CardRemoved -= this.handlerCardRemoved;
                this.handlerCardRemoved = null;
            }
        }

        /// <summary>
        /// Регистратор не пуст количество СТм > 0
        /// </summary>
        ///
        public bool AnyTokenPresent
        {
            get
            {
                lock(this.objectsInSlotsLock)
                {
                    // True once any slot has an entry, even if that slot's list is empty because
                    // reading it failed or found nothing.
                    return this.objectsInSlots.Keys.Count > 0;
                }
            }
        }
    
        /// <summary>
        /// Из слота извлечена смарткарта: объекты слота удаляются из регистра
        /// и оповещается о готовности регистратора.
        /// </summary>
        private void OnCardRemoved(Slot slot)
        {
            // Регистр меняется так что защищаем его локом.
            lock(this.objectsInSlotsLock)
            {
                if (this.objectsInSlots.ContainsKey(slot.Id))
                {
                    this.objectsInSlots.Remove(slot.Id);            
                }
            }
            // Raised outside the lock so handlers can enumerate the collector without waiting on
            // it.
            this.CardStateChanged(this, false);
        }

        /// <summary>
        /// Чтение с токена или смарткарты.
        /// </summary>
        /// <param name="slot">Cлот</param>
        private void ReadObjectsFromToken(Slot slot)
        {
            // The old list is cleared in place first so enumerations holding it see no stale
            // objects while the card is busy.
            lock(this.objectsInSlotsLock)
            { 
                if (this.objectsInSlots.ContainsKey(slot.Id))
                {
                    this.objectsInSlots[slot.Id].Clear();
                }
            }
            // Raised between the two locks so handlers run without holding the register lock.
            this.CardStateChanged(this, true);

            // Регистр меняется так что защищаем его локом.
            lock (this.objectsInSlotsLock)
            {
                try
                {
                    // Наш локальный регистр слота создать
                    if (this.objectsInSlots.ContainsKey(slot.Id))
                    {
                        // A fresh list replaces the cleared one rather than reusing it.
                        this.objectsInSlots[slot.Id] = new List<UserObjectClass>();
                    }
                    else
                    {
                        this.objectsInSlots.Add(slot.Id, new List<UserObjectClass>());
                    }
                    
                    // Попытаться открыть сессию и сканировать объекты
                    using (Session s = slot.OpenSerialSession(false))
                    {
                        ObjectFinder finder = s.CreateFinder();

                        finder.Class = this.pkcsObjectClass;
                        foreach (var found in finder.Find())
                        {
                            // The cast holds only if the finder returns objects of the class
                            // chosen by pkcsObjectClass; a mismatch throws and ends the scan
                            // through the catch below.
                            Pkcs11ObjectClass pkcsObject = (Pkcs11ObjectClass)found;

                            // Инстанциировать объект целевого пользовательского класса
                            UserObjectClass userObject = this.createUserObjectInstance.Invoke(pkcsObject, slot);

                            // The factory may return null to skip an object.
                            if (userObject != null)
                            {
                                this.objectsInSlots[slot.Id].Add(userObject);
                            }
                        }
                    }
                }
                catch
                {
                    // Ошибки чтения слота игнорируются.
                }
            }
            this.CardStateChanged(this, false);
        }

        /// <summary>
        /// В слот вставлена смарткарта: в слоту открывается сессия и с помощью ObjectFinder
        /// ищутся объекты нужного класса, для которых создаются объекты пользовательского класса.
        /// </summary>
        private void OnCardInserted(Slot slot)
        {
            this.ReadObjectsFromToken(slot);
        }

        /// <summary>
        /// Чтение объектов со всех смарткарт, присутствующих на момент инициализации.
        /// </summary>
        private void ReadAlreadyPresentCards()
        {
            // Получить список всех инициализированных смарткарт.
            var slots = this.pkcsModule.GetSlotList( true );

            // Сканировать все смарткарты которые присутствуют на момент запуска.
            foreach (var slot in slots)
            {
                this.ReadObjectsFromToken(slot);
            }
        }
        
        #region IEnumerable        
        /// <summary>
        /// Перечисляет все объекты во всех слотах вместе с идентификатором слота.
        /// </summary>
        public System.Collections.Generic.IEnumerator<TokenObjectCollectorElement<UserObjectClass>> GetEnumerator()
        {
            // The lock is held across every yield, so a caller must finish or dispose the
            // enumeration before card events can update the register.
            lock (this.objectsInSlotsLock)
            {
                foreach (ulong slotId in objectsInSlots.Keys)
                {
                    if (this.objectsInSlots[slotId] == null)
                    {
                        continue;
                    }
                    else
                    {
                        foreach (UserObjectClass tokenObject in this.objectsInSlots[slotId])
                        {
                            yield return new TokenObjectCollectorElement<UserObjectClass>(slotId, tokenObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the generic enumerator, holding the lock for the whole enumeration.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
        {
            lock (this.objectsInSlotsLock)
            {
                foreach (ulong slotId in objectsInSlots.Keys)
                {
                    if (this.objectsInSlots[slotId] == null)
                    {
                        continue;
                    }
                    else
                    {
                        foreach (UserObjectClass tokenObject in this.objectsInSlots[slotId])
                        {
                            yield return new TokenObjectCollectorElement<UserObjectClass>(slotId, tokenObject);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
