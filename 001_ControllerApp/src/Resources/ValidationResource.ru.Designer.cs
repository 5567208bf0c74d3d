namespace ControllerApp.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ValidationResource_ru {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValidationResource_ru() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ControllerApp.Resources.ValidationResource.ru", typeof(ValidationResource_ru).Assembly);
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
        ///   Ищет локализованную строку, похожую на Для регистрации необходимо принять пользовательское соглашение..
        /// </summary>
        public static string AgreementReq {
            get {
                return ResourceManager.GetString("AgreementReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите код подтверждения, который был отправлен Вам на почту.
        /// </summary>
        public static string CodeReq {
            get {
                return ResourceManager.GetString("CodeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль не может быть пустым.
        /// </summary>
        public static string ConfirmPasswordReq {
            get {
                return ResourceManager.GetString("ConfirmPasswordReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Email обязательный.
        /// </summary>
        public static string EmailReq {
            get {
                return ResourceManager.GetString("EmailReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль не может быть пустым.
        /// </summary>
        public static string PasswordReq {
            get {
                return ResourceManager.GetString("PasswordReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароли не одинаковые.
        /// </summary>
        public static string PasswordsNotSame {
            get {
                return ResourceManager.GetString("PasswordsNotSame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на имя службы обязательное.
        /// </summary>
        public static string ServiceNameReq {
            get {
                return ResourceManager.GetString("ServiceNameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя обязательно.
        /// </summary>
        public static string UsernameReq {
            get {
                return ResourceManager.GetString("UsernameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберете область.
        /// </summary>
        public static string LocationReq {
            get {
                return ResourceManager.GetString("LocationReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Должность не может быть пустой.
        /// </summary>
        public static string DepartmentReq {
            get {
                return ResourceManager.GetString("DepartmentReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компания, которую необходимо создать, должна отличаться от существующих.
        /// </summary>
        public static string CompanyNameReq {
            get {
                return ResourceManager.GetString("CompanyNameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы должны выбрать хотя бы 1 уровень доступа.
        /// </summary>
        public static string AccessRightsReq {
            get {
                return ResourceManager.GetString("AccessRightsReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходимо выбрать компанию или создать новую..
        /// </summary>
        public static string CompanyReq {
            get {
                return ResourceManager.GetString("CompanyReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите тип..
        /// </summary>
        public static string KeyTypeReq {
            get {
                return ResourceManager.GetString("KeyTypeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано имя.
        /// </summary>
        public static string NameReq {
            get {
                return ResourceManager.GetString("NameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер телефона обязательный.
        /// </summary>
        public static string PhoneReq {
            get {
                return ResourceManager.GetString("PhoneReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фамилия обязательная.
        /// </summary>
        public static string SurnameReq {
            get {
                return ResourceManager.GetString("SurnameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите время на неделе.
        /// </summary>
        public static string WeekTimeScheduleReq {
            get {
                return ResourceManager.GetString("WeekTimeScheduleReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите имя контроллера.
        /// </summary>
        public static string ControlPointNameReq {
            get {
                return ResourceManager.GetString("ControlPointNameReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP адрес обязательный.
        /// </summary>
        public static string IpAddressReq {
            get {
                return ResourceManager.GetString("IpAddressReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите значение режима 1:3 или 2:3.
        /// </summary>
        public static string LockModeReq {
            get {
                return ResourceManager.GetString("LockModeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите порт.
        /// </summary>
        public static string PortReq {
            get {
                return ResourceManager.GetString("PortReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите режим работы 1:3, 1:2 или 1:1.
        /// </summary>
        public static string RelayModeReq {
            get {
                return ResourceManager.GetString("RelayModeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите режим работы 0, 1, 2, 3,.
        /// </summary>
        public static string WorkModeReq {
            get {
                return ResourceManager.GetString("WorkModeReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите облачные учетные данные.
        /// </summary>
        public static string CloudCredentialReq {
            get {
                return ResourceManager.GetString("CloudCredentialReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите точку доступа.
        /// </summary>
        public static string SelectAccessPoint {
            get {
                return ResourceManager.GetString("SelectAccessPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходимо выбрать хотя бы 1 день!.
        /// </summary>
        public static string DayReq {
            get {
                return ResourceManager.GetString("DayReq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно установить временной интервал..
        /// </summary>
        public static string WrongInterval {
            get {
                return ResourceManager.GetString("WrongInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный DNS формат..
        /// </summary>
        public static string DNSValidationMsg {
            get {
                return ResourceManager.GetString("DNSValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный формат IP шлюза..
        /// </summary>
        public static string GateIPValidationMsg {
            get {
                return ResourceManager.GetString("GateIPValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный формат IP адреса.
        /// </summary>
        public static string IPAddressValidationMsg {
            get {
                return ResourceManager.GetString("IPAddressValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный формат IP адреса или IP шлюза.
        /// </summary>
        public static string IpOrGateValidationMsg {
            get {
                return ResourceManager.GetString("IpOrGateValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный формат маски сети..
        /// </summary>
        public static string NetworkMaskValidationMsg {
            get {
                return ResourceManager.GetString("NetworkMaskValidationMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение не верно.
        /// </summary>
        public static string NotValidIp {
            get {
                return ResourceManager.GetString("NotValidIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль должен содержать минимум 5 знаков.
        /// </summary>
        public static string PasswordMinChars {
            get {
                return ResourceManager.GetString("PasswordMinChars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время задержки должно быть от 0 до 255 секунд и кратно 5..
        /// </summary>
        public static string DelayTimeMessage {
            get {
                return ResourceManager.GetString("DelayTimeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время импульса должно быть от 0 до 255 и кратно 5..
        /// </summary>
        public static string ImpulseTimeMessage {
            get {
                return ResourceManager.GetString("ImpulseTimeMessage", resourceCulture);
            }
        }
    }
}
