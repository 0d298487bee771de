/*
 * Maps a command list onto a two-item menu bar: the first command goes to the left item and the
 * second to the right, or, with more than two, the right item opens a button menu of the rest plus
 * a close entry. Captions can be overridden per command code through ButtonTexts, so overrides
 * must be loaded before AddCommands. Both the fire key and menu selections pass a shared static
 * debounce, then reach ProcessMenuCommand, which closes the view or raises a command event.
 * Subclasses build their lists with CombineLeftAndRightCommands.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ClientTypesWM.BaseControls;
using ClientTypesWM.BaseControls.List;
using ClientTypesWM.Forms;
using TaxiGlobalTypes.Terminals;
using ClientTypesWM;
using Max.Client;
using Max.ViewRepresentersForStates;
using Max.ViewRepresentersForStates.Views;
using VelsaLix.Terminals;
using Max.Properties;
using GlobalTypesWM;

namespace Max.Controls
{
	public class CustomizingForm : TerminalContainerForm
	{
		/// <summary>
		/// Shared by every instance; refreshed after each fire-key press or menu selection that
		/// gets past the timeout check. MinValue means none yet, so the first input is never
		/// dropped.
		/// </summary>
		public static DateTime lastProcessCommandTimestamp = DateTime.MinValue;
		/// <summary>
		/// Built by AddCommands only when more than two commands remain after hiding: commands from
		/// index 1 on, plus a trailing close entry.
		/// </summary>
		protected List<ButtonsListItem> extraCommands;
		/// <summary>
		/// Caption overrides by command code; AddButtonTexts keeps the first text added for each
		/// code.
		/// </summary>
		private Dictionary<TerminalCommandCodes, string> buttonTexts = new Dictionary<TerminalCommandCodes, string>();
		private List<CommandItem> commands;

		public CustomizingForm(string caption, List<CommandItem> commands, Dictionary<TerminalCommandCodes, string> buttonTexts, UIElement containerElement)
			: base(containerElement)
		{
			GlobalTypes.TestParams.ArgNotNull(containerElement);

			Caption = caption;
			// Overrides go in first because AddCommands captions menu items through
			// GetCommandName, which reads them.
			AddButtonTexts(buttonTexts);
			AddCommands(commands);
			this.commands = commands;
		}

		public CustomizingForm()
			: this(string.Empty, null, null, new OwnerDrawList(-1 * Program.clientPointConverter.PointToScreen(new System.Drawing.Point(0, 0)).Y))
		{
		}

		/// <summary>
		/// Left buttons keep their order and right buttons are appended in reverse. If no left
		/// command was added, the first right button goes first and the rest follow in reverse.
		/// Example: left empty, right [A, B, C] gives A, C, B. Left [X], right [A, B, C] gives X,
		/// C, B, A. Unknown entries are dropped.
		/// </summary>
		protected List<CommandItem> CombineLeftAndRightCommands(List<TerminalCommandCodes> leftButtons, List<TerminalCommandCodes> rightButtons)
		{
			List<CommandItem> result = new List<CommandItem>();

			if (leftButtons != null)
			{
				foreach (TerminalCommandCodes commandCode in leftButtons)
				{
					if (commandCode != TerminalCommandCodes.Unknown)
						result.Add(new CommandItem((int)commandCode, TerminalCommandCodesToStr.ToStringWM(commandCode)));
				}
			}

			if (rightButtons != null)
			{
				int end = 0;
				// Counts only items actually added, so a left list holding only Unknown codes
				// behaves like an empty one.
				if (result.Count == 0 && rightButtons.Count > 0)
				{
					if (rightButtons[0] != TerminalCommandCodes.Unknown)
						result.Add(new CommandItem((int)rightButtons[0], TerminalCommandCodesToStr.ToStringWM(rightButtons[0])));
					// Set even when the first right button is Unknown and skipped, so the reverse
					// loop never reaches index 0.
					end = 1;
				}

				for (int i = rightButtons.Count - 1; i >= end; i--)
				{
					if (rightButtons[i] != TerminalCommandCodes.Unknown)
						result.Add(new CommandItem((int)rightButtons[i], TerminalCommandCodesToStr.ToStringWM(rightButtons[i])));
				}
			}

			return result;
		}

		/// <summary>
		/// Fire key: with one command, or more than two, it runs the first command. With two, it
		/// prefers SPECIAL_COMMAND_CLOSE, in either slot. Otherwise it falls back to base.
		/// Returning true also covers a press swallowed inside the timeout window.
		/// </summary>
		protected override bool ProcessFireEvent()
		{
			if (lastProcessCommandTimestamp != DateTime.MinValue)
			{
				// запрос обрабатывается, игнорируем следующие события
				if ((TerminalTimeUtils.GetCurrentTime() - lastProcessCommandTimestamp).TotalMilliseconds < TerminalTimeUtils.COMMANDS_TIMEOUT_MILLISEC)
					return true;
			}

			try
			{
				if (Commands != null)
				{
					if (Commands.Count == 1 || Commands.Count > 2)
					{
						ProcessMenuCommand(0, Commands[0]);
						return true;
					}
					if (Commands.Count == 2)
					{
						int id1 = Commands[0].IdAsInt;
						int id2 = Commands[1].IdAsInt;

						if (id1 == (int)TerminalCommandCodes.SPECIAL_COMMAND_CLOSE)
						{
							ProcessMenuCommand(0, Commands[0]);
							return true;
						}
						else if (id2 == (int)TerminalCommandCodes.SPECIAL_COMMAND_CLOSE)
						{
							ProcessMenuCommand(0, Commands[1]);
							return true;
						}
					}
				}

				return base.ProcessFireEvent();
			}
			finally
			{
				// Runs on every path out of try, including the base fallback.
				lastProcessCommandTimestamp = TerminalTimeUtils.GetCurrentTime();
			}
		}


		/// <summary>
		/// Walks backward so RemoveAt doesn't shift indexes still to be checked; removal is in
		/// place, so the caller's list object loses hidden commands too. Null is ignored.
		/// </summary>
		protected void ProcessHideCommands(ref List<CommandItem> commands)
		{
			if (commands != null)
			{
				for (int i = commands.Count - 1; i >= 0; --i)
				{
					if (SessionParams.NeedHideCommand((TerminalCommandCodes)commands[i].IdAsInt))
						commands.RemoveAt(i);
				}
			}
		}

		protected void ProcessHideCommands(ref List<TerminalCommandCodes> commandsCodes)
		{
			if (commandsCodes != null)
			{
				for (int i = commandsCodes.Count - 1; i >= 0; --i)
				{
					if (SessionParams.NeedHideCommand(commandsCodes[i]))
						commandsCodes.RemoveAt(i);
				}
			}
		}

		protected bool NeedHideCommand(TerminalCommandCodes commandsCode)
		{
			return SessionParams.NeedHideCommand(commandsCode);
		}

		/// <summary>
		/// Example after hiding: [A] sets only item 0; [A, B] puts B on item 1 with its id as
		/// result; [A, B, C] captions item 1 with the Advance text and builds extraCommands [B, C,
		/// close]. A null or empty list leaves the menu bar as it was.
		/// </summary>
		protected void AddCommands(List<CommandItem> commands)
		{
			// Hiding mutates this same list, so the field ends up without the hidden commands as
			// well.
			this.commands = commands;
			// Убираем скрытые команды
			ProcessHideCommands(ref commands);

			if (commands != null && commands.Count > 0)
			{
				MenuBar.Items[0].Text = GetCommandName(commands[0]);
				MenuBar.Items[0].ItemResult = commands[0].IdAsInt;

				if (commands.Count > 1)
				{
					if (commands.Count > 2)
					{
						MenuBar.Items[1].Text = Localizer.Instance.Translate(Constants.Strings.Advance);
						extraCommands = new List<ButtonsListItem>();

						for (int i = 1; i < commands.Count; i++)
							extraCommands.Add(new ButtonsListItem(commands[i].Id, GetCommandName(commands[i])));

						// The empty id marks the close entry; menuBar_MenuBarItemSelected ignores
						// an empty result, so choosing it runs nothing.
						extraCommands.Add(new ButtonsListItem(string.Empty, Localizer.Instance.Translate(Constants.Strings.Close)));
					}
					else
					{
						MenuBar.Items[1].Text = GetCommandName(commands[1]);
						MenuBar.Items[1].ItemResult = commands[1].IdAsInt;
					}
				}
			}
		}

		protected string GetCommandText(TerminalCommandCodes idCommand, string defaultText)
		{
			if (ButtonTexts != null && ButtonTexts.ContainsKey(idCommand))
				return ButtonTexts[idCommand];

			return defaultText;
		}

		private string GetCommandName(CommandItem command)
		{
			return GetCommandText((TerminalCommandCodes)command.IdAsInt, command.Text);
		}


		protected List<CommandItem> Commands
		{
			get
			{
				return commands;
			}
			set
			{
				if (commands != value)
				{
					commands = value;
				}
			}
		}

		/// <summary>
		/// Null input adds nothing; entries for codes already present are skipped, not replaced.
		/// </summary>
		protected void AddButtonTexts(Dictionary<TerminalCommandCodes, string> buttonTexts)
		{
			if (buttonTexts != null)
			{
				foreach (KeyValuePair<TerminalCommandCodes, string> item in buttonTexts)
				{
					if (!ButtonTexts.ContainsKey(item.Key))
						ButtonTexts.Add(item.Key, item.Value);
				}
			}
		}

		public Dictionary<TerminalCommandCodes, string> ButtonTexts
		{
			get
			{
				return buttonTexts;
			}
			set
			{
				if (buttonTexts != value)
				{
					buttonTexts = value;
				}
			}
		}

		/// <summary>
		/// The left item runs the first command. The right item runs the second directly when there
		/// is no extra menu; otherwise it shows the button menu and runs the command whose id
		/// matches the chosen one, ignoring case. The base handler follows unless an exception is
		/// thrown, which goes to ClientExceptionUtils.Process.
		/// </summary>
		protected override void menuBar_MenuBarItemSelected(MenuBarItem barItem)
		{
			if (lastProcessCommandTimestamp != DateTime.MinValue)
			{
				// запрос обрабатывается, игнорируем следующие события
				if ((TerminalTimeUtils.GetCurrentTime() - lastProcessCommandTimestamp).TotalMilliseconds < TerminalTimeUtils.COMMANDS_TIMEOUT_MILLISEC)
					return;
			}

			try
			{
				if (barItem == MenuBar.Items[0])
				{
					// Выбираем первую команду
					ProcessMenuCommand(0, Commands[0]);
				}
				else if (barItem == MenuBar.Items[1] && Commands != null && Commands.Count > 1)
				{
					if (extraCommands == null || extraCommands.Count == 0)
						ProcessMenuCommand(0, Commands[1]);
					else
					{
						string id = ButtonsMenuForm.ShowDlg(HostForm, 2, Program.taxiClientController.Options, extraCommands);
						// Brings focus back to this form after the dialog closes, before the
						// command runs.
						Focus();

						if (!string.IsNullOrEmpty(id))
						{
							foreach (CommandItem cmd in Commands)
							{
								if (cmd.Id.Equals(id, StringComparison.CurrentCultureIgnoreCase))
								{
									ProcessMenuCommand(0, cmd);
									break;
								}
							}
						}
					}
				}

				base.menuBar_MenuBarItemSelected(barItem);
			}
			catch (Exception ex)
			{
				ClientExceptionUtils.Process(string.Format("Ошибка при обработке команды: {0}", ex.Message), ex);
			}
			finally
			{
				lastProcessCommandTimestamp = TerminalTimeUtils.GetCurrentTime();
			}
		}

		/// <summary>
		/// CMD_CANCEL and SPECIAL_COMMAND_CLOSE close the view here and are never raised as command events.
		/// </summary>
		protected virtual void ProcessMenuCommand(int idOperation, CommandItem command)
		{
			if (command.IdAsInt == (int)TerminalCommandCodes.CMD_CANCEL || command.IdAsInt == (int)TerminalCommandCodes.SPECIAL_COMMAND_CLOSE)
				WantCloseView();
			else
				RaiseExecuteCommandEvent(idOperation, (TerminalCommandCodes)command.IdAsInt);
		}
	}
}
