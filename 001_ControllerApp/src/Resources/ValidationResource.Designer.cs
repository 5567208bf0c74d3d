namespace ControllerApp.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ValidationResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValidationResource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ControllerApp.Resources.ValidationResource", typeof(ValidationResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Вы должны выбрать хотя бы 1 уровень доступа.&quot;.
        /// </summary>
        public static string AccessRightsReq {
            get {
                return ResourceManager.GetString("AccessRightsReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Для регистрации необходимо принять пользовательское соглашение.&quot;.
        /// </summary>
        public static string AgreementReq {
            get {
                return ResourceManager.GetString("AgreementReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выберите облачные учетные данные&quot;.
        /// </summary>
        public static string CloudCredentialReq {
            get {
                return ResourceManager.GetString("CloudCredentialReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Для реализации функции DHCP WEB подключение должно быть включено&quot;.
        /// </summary>
        public static string CloudRequiredForDhcp {
            get {
                return ResourceManager.GetString("CloudRequiredForDhcp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Введите код подтверждения, который был отправлен Вам на почту&quot;.
        /// </summary>
        public static string CodeReq {
            get {
                return ResourceManager.GetString("CodeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Компания, которую необходимо создать, должна отличаться от существующих&quot;.
        /// </summary>
        public static string CompanyNameReq {
            get {
                return ResourceManager.GetString("CompanyNameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Необходимо выбрать компанию или создать новую.&quot;.
        /// </summary>
        public static string CompanyReq {
            get {
                return ResourceManager.GetString("CompanyReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Пароль не может быть пустым.&quot;.
        /// </summary>
        public static string ConfirmPasswordReq {
            get {
                return ResourceManager.GetString("ConfirmPasswordReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Введите имя контроллера&quot;.
        /// </summary>
        public static string ControlPointNameReq {
            get {
                return ResourceManager.GetString("ControlPointNameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Необходимо выбрать хотя бы 1 день!&quot;.
        /// </summary>
        public static string DayReq {
            get {
                return ResourceManager.GetString("DayReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Время задержки должно быть от 0 до 255 секунд и кратно 5.&quot;.
        /// </summary>
        public static string DelayTimeMessage {
            get {
                return ResourceManager.GetString("DelayTimeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Должность не может быть пустой.&quot;.
        /// </summary>
        public static string DepartmentReq {
            get {
                return ResourceManager.GetString("DepartmentReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Неверный DNS формат.&quot;.
        /// </summary>
        public static string DNSValidationMsg {
            get {
                return ResourceManager.GetString("DNSValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Email обязательный.&quot;.
        /// </summary>
        public static string EmailReq {
            get {
                return ResourceManager.GetString("EmailReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите право для пароля&quot;.
        /// </summary>
        public static string EmptySsid {
            get {
                return ResourceManager.GetString("EmptySsid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Неверный формат IP шлюза.&quot;.
        /// </summary>
        public static string GateIPValidationMsg {
            get {
                return ResourceManager.GetString("GateIPValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Время импульса должно быть от 0 до 255 и кратно 5.&quot;.
        /// </summary>
        public static string ImpulseTimeMessage {
            get {
                return ResourceManager.GetString("ImpulseTimeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;IP адрес обязательный&quot;.
        /// </summary>
        public static string IpAddressReq {
            get {
                return ResourceManager.GetString("IpAddressReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Неверный формат IP адреса&quot;.
        /// </summary>
        public static string IPAddressValidationMsg {
            get {
                return ResourceManager.GetString("IPAddressValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Неверный формат IP адреса или IP шлюза&quot;.
        /// </summary>
        public static string IpOrGateValidationMsg {
            get {
                return ResourceManager.GetString("IpOrGateValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Ключ уже существует.&quot;.
        /// </summary>
        public static string KeyExist {
            get {
                return ResourceManager.GetString("KeyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Такой ключ уже создан&quot;.
        /// </summary>
        public static string KeyIdAlreadyExist {
            get {
                return ResourceManager.GetString("KeyIdAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выберите тип.&quot;.
        /// </summary>
        public static string KeyTypeReq {
            get {
                return ResourceManager.GetString("KeyTypeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выберете область.&quot;.
        /// </summary>
        public static string LocationReq {
            get {
                return ResourceManager.GetString("LocationReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите значение режима 1:3 или 2:3&quot;.
        /// </summary>
        public static string LockModeReq {
            get {
                return ResourceManager.GetString("LockModeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Вы были удалены из компании.&quot;.
        /// </summary>
        public static string NameAlreadyExist {
            get {
                return ResourceManager.GetString("NameAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Не указано имя.&quot;.
        /// </summary>
        public static string NameReq {
            get {
                return ResourceManager.GetString("NameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Неверный формат маски сети.&quot;.
        /// </summary>
        public static string NetworkMaskValidationMsg {
            get {
                return ResourceManager.GetString("NetworkMaskValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Пожалуйста, введите новый пароль&quot;.
        /// </summary>
        public static string NewPasswordReq {
            get {
                return ResourceManager.GetString("NewPasswordReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;У ключа переписывания нет доступных правил доступа!&quot;.
        /// </summary>
        public static string NoAccessRightsBindingAvailable {
            get {
                return ResourceManager.GetString("NoAccessRightsBindingAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значение не верно&quot;.
        /// </summary>
        public static string NotValidIp {
            get {
                return ResourceManager.GetString("NotValidIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Число должно быть больше 0 и меньше 25.&quot;.
        /// </summary>
        public static string NumberTooSmall {
            get {
                return ResourceManager.GetString("NumberTooSmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Невозможно преобразовать в число&quot;.
        /// </summary>
        public static string ParseNumberError {
            get {
                return ResourceManager.GetString("ParseNumberError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Пароль должен содержать минимум 5 знаков&quot;.
        /// </summary>
        public static string PasswordMinChars {
            get {
                return ResourceManager.GetString("PasswordMinChars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Пароль не может быть пустым.&quot;.
        /// </summary>
        public static string PasswordReq {
            get {
                return ResourceManager.GetString("PasswordReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Пароли не одинаковые.&quot;.
        /// </summary>
        public static string PasswordsNotSame {
            get {
                return ResourceManager.GetString("PasswordsNotSame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Номер телефона обязательный.&quot;.
        /// </summary>
        public static string PhoneReq {
            get {
                return ResourceManager.GetString("PhoneReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Длина пин-кода должна составлять не менее 4 и не более 16 символов&quot;.
        /// </summary>
        public static string PincodeLength {
            get {
                return ResourceManager.GetString("PincodeLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите значение пин-кода.&quot;.
        /// </summary>
        public static string PincodeReq {
            get {
                return ResourceManager.GetString("PincodeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Пин-код должен содержать только цифры&quot;.
        /// </summary>
        public static string PincodeWrong {
            get {
                return ResourceManager.GetString("PincodeWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите порт&quot;.
        /// </summary>
        public static string PortReq {
            get {
                return ResourceManager.GetString("PortReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите режим работы 1:3, 1:2 или 1:1&quot;.
        /// </summary>
        public static string RelayModeReq {
            get {
                return ResourceManager.GetString("RelayModeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Должен быть указан хотя бы адрес шлюза или адресной сервер.&quot;.
        /// </summary>
        public static string RouterReq {
            get {
                return ResourceManager.GetString("RouterReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите точку доступа.&quot;.
        /// </summary>
        public static string SelectAccessPoint {
            get {
                return ResourceManager.GetString("SelectAccessPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;имя службы обязательное&quot;.
        /// </summary>
        public static string ServiceNameReq {
            get {
                return ResourceManager.GetString("ServiceNameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Специальные символы недопустимы&quot;.
        /// </summary>
        public static string SpecialCharactersInvalid {
            get {
                return ResourceManager.GetString("SpecialCharactersInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Фамилия обязательная.&quot;.
        /// </summary>
        public static string SurnameReq {
            get {
                return ResourceManager.GetString("SurnameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Вы были удалены из компании.&quot;.
        /// </summary>
        public static string UserAlreadyExist {
            get {
                return ResourceManager.GetString("UserAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Email уже существует.&quot;.
        /// </summary>
        public static string UserExist {
            get {
                return ResourceManager.GetString("UserExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Имя пользователя обязательно.&quot;.
        /// </summary>
        public static string UsernameReq {
            get {
                return ResourceManager.GetString("UsernameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите время на неделе&quot;.
        /// </summary>
        public static string WeekTimeScheduleReq {
            get {
                return ResourceManager.GetString("WeekTimeScheduleReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите режим работы 0, 1, 2, 3,&quot;.
        /// </summary>
        public static string WorkModeReq {
            get {
                return ResourceManager.GetString("WorkModeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Невозможно установить временной интервал.&quot;.
        /// </summary>
        public static string WrongInterval {
            get {
                return ResourceManager.GetString("WrongInterval", resourceCulture);
            }
        }
    }
}
