namespace TaxiGlobalTypes.Terminals
{
    /// <summary>
    /// Общие константы для терминалов
    /// </summary>
    public static class TerminalConst
    {
        /// <summary>
        /// Текст к сообщению инфомационного окна об выставленном счёте в случае если есть устройствный QIWI
        /// </summary>
        public const string QIWI_BILL_PAYMENT_RULES = "\r\n\r\nДля оплаты выставленного счёта в платёжном терминале Qiwi необходимо:\r\n1. В платёжном терминале выбрать в качестве способа оплаты Qiwi-Кошелёк и ввести номер мобильного телефона, к которому привязан кошелёк\r\n2. В платёжном терминале перейти в раздел «Счета к оплате», выбрать нужный счёт и полностью внести указанную сумму";

        /// <summary>
        /// Shared captions; changing the text changes it for terminal and server alike.
        /// </summary>
        public const string mode_name_Busy = "ЗАНЯТ";
        public const string mode_name_Ready = "СВОБОДЕН";

        /// <summary>
        /// The trailing ellipsis is part of the caption text.
        /// </summary>
        public const string mode_name_WaitOrders = "Ожидайте заказы...";
    }
}
