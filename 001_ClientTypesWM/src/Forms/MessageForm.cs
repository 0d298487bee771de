namespace ClientTypesWM.Forms
{
    using System.Windows.Forms;
    using ClientTypesWM.BaseControls;

    /// <summary>
    /// Окно с сообщением и кнопками, результат - в MessageResult
    /// </summary>
    public class MessageForm : TextForm, IMessageView
    {
        private MessageResult messageResult;

        public MessageForm(MessageViewType viewType)
            : base(string.Empty, viewType == MessageViewType.YesNo || viewType == MessageViewType.TwoButtonsMessageViewType ? TextFormButtons.YesNo : TextFormButtons.OK)
        {
        }

        public int MessageCode { get; set; }

        public MessageResult MessageResult
        {
            get { return messageResult; }
        }

        public string Message
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Нажатая кнопка закрывает окно, её результат сообщается через OnCloseView
        /// </summary>
        protected override void menu_MenuBarItemSelected(MenuBarItem barItem)
        {
            base.menu_MenuBarItemSelected(barItem);
            messageResult = (MessageResult)DialogResult;
            WantCloseView();
        }

        /// <summary>
        /// Показать сообщение с кнопкой ОК модально
        /// </summary>
        public static DialogResult ShowDlg(Form owner, string text)
        {
            MessageForm form = new MessageForm(MessageViewType.Ok);
            form.Message = text;
            form.Owner = owner;
            return form.ShowDialog();
        }
    }
}
