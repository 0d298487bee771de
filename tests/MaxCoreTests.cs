/*
 * Tests of the terminal's packet classes, pricing calculators and order journal, run without the
 * program itself. Each packet is built with its sending constructor, turned into bytes with
 * GetBytes, then read back through its bytes constructor or JavaPacketFactory.GetPacket, and the
 * fields are compared. The taxometer and waiting tests give fixed tariffs and compare the results
 * with fares worked out by hand. The journal test goes through OrderJournal's static state and a
 * file in the program's folder, so it ends by resetting and saving an empty journal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Communications.Sockets.Packets;
using GlobalTypes;
using GlobalTypesWM;
using Max.Client;
using Max.Communications;
using RepositoryApp.RoundRules;
using TaxiExchangeTypes.Pricing;
using TaxiExchangeTypes.Pricing.Tariffs;
using TaxiExchangeTypes.Terminals;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Java.Packets;
using VelsaLix.Terminals;
using Xunit;

namespace Tests
{
    public class MaxCoreTests
    {
        // For the packet classes Max keeps internal.
        static Packet NewPacket(string name, params object[] args)
        {
            // The class is found by its full name in the assembly that holds JavaPacketFactory,
            // and Activator picks the constructor whose parameters match the argument types, which
            // is why the custom list test passes its numbers as (short)0 and 0 exactly as
            // declared.
            return (Packet)Activator.CreateInstance(typeof(JavaPacketFactory).Assembly.GetType("VelsaLix.Java.Packets." + name), args);
        }

        [Fact]
        public void LogonPacketIsReadBackWithTheTerminalsFields()
        {
            var tookOrder = new DateTime(2024, 3, 5, 9, 50, 0);
            var journal = new Dictionary<OrderJournalPart, OrderJournalPartInfoBase> { { OrderJournalPart.TookOrder, new OrderJournalPartInfo(OrderJournalPart.TookOrder, "o:5", tookOrder) } };
            var sent = new PacketLogon("driver7", "secret", -1, "2.4.1", new DateTime(2024, 3, 5, 10, 20, 30), journal, true, false);

            // Read back with PacketLogon's own bytes constructor rather than the factory, so only
            // the field layout is checked here.
            var read = new PacketLogon(sent.GetBytes());

            Assert.Equal("driver7", read.Login);
            Assert.Equal("secret", read.Password);
            Assert.Equal("2.4.1", read.TerminalVersion);
            // No terminal type is among the constructor's arguments, so WinMobile is the value the
            // packet fills in for itself.
            Assert.Equal(TaxiGlobalTypes.DriverTerminals.TerminalType.WinMobile, read.TerminalType);
            // The two trailing bools given to the constructor, true and false, come back as the
            // GPS on and active flags.
            Assert.True(read.GpsState_IsOn);
            Assert.False(read.GpsState_IsActive);
            Assert.Equal(tookOrder, ((OrderJournalPartInfo)read.OrderJournalParts[OrderJournalPart.TookOrder]).Timestamp);
        }

        [Fact]
        public void LogonResultKeepsTheServersRoundingRule()
        {
            var options = new Dictionary<TerminalOptionsFromServer, object>
            {
                { TerminalOptionsFromServer.RoundOrderCostType, RuleType.Up },
                { TerminalOptionsFromServer.RoundOrderCostValue, 10d },
            };
            var sent = new PacketLogonResultSuccess(42, 7001, options);

            // The factory picks the class from the type word in the frame, so the cast checks the
            // dispatch as well as the fields.
            var read = (PacketLogonResultSuccess)JavaPacketFactory.GetPacket(sent.GetBytes());

            Assert.Equal(42, read.IdDriver);
            Assert.Equal(7001, read.IdSession);
            // The option values are compared as objects, so they must come back as a RuleType and
            // a double: a boxed int 10 would not equal 10d.
            Assert.Equal(RuleType.Up, read.OptionsFromServer[TerminalOptionsFromServer.RoundOrderCostType]);
            Assert.Equal(10d, read.OptionsFromServer[TerminalOptionsFromServer.RoundOrderCostValue]);
        }

        [Fact]
        public void SetStatePacketWithoutMiddleButtonIsReadBackByTheFactory()
        {
            // TerminalCommandCodes.Unknown is passed in the middle-button position, which is the
            // case the test name describes.
            var sent = new PacketSetState_CustomMessage("Внимание", "Заказ снят", 15,
                new List<TerminalCommandCodes> { TerminalCommandCodes.CMD_IFree }, TerminalCommandCodes.Unknown,
                new List<TerminalCommandCodes> { TerminalCommandCodes.CMD_Alert },
                new Dictionary<TerminalCommandCodes, string> { { TerminalCommandCodes.CMD_IFree, "Свободен" } }, null);

            // Assert.IsType asks for exactly this class, not just any packet the factory returns
            // for the state type.
            var read = Assert.IsType<PacketSetState_CustomMessage>(JavaPacketFactory.GetPacket(sent.GetBytes()));

            Assert.Equal(TerminalState.CustomMessage, read.State);
            Assert.Equal("Внимание", read.Caption);
            Assert.Equal("Заказ снят", read.Message);
            Assert.Equal(new List<TerminalCommandCodes> { TerminalCommandCodes.CMD_IFree }, read.LeftButtons);
            Assert.Equal(TerminalCommandCodes.Unknown, read.MiddleButton);
            Assert.Equal("Свободен", read.ButtonText[TerminalCommandCodes.CMD_IFree]);
        }

        [Fact]
        public void CustomListPacketReachesTheListEventOfTheServerRepresenter()
        {
            var items = new IdStringUniqueCollection();
            items.Add(new CustomListItem("17", "Центр"));
            items.Add(new CustomListItem_CheckBox("cb", "Багаж", true));
            items.Add(new CustomListItem_Table(TerminalTableId.Areas, 55));
            // Every argument after the selected key "17" is a zero, Unknown, null or false, and
            // the shorts are cast so that the constructor lookup in NewPacket finds a match.
            var sent = NewPacket("PacketCustomList", 12, "Районы", items,
                new List<TerminalCommandCodes> { TerminalCommandCodes.CMD_WantTakeOrder }, TerminalCommandCodes.Unknown,
                new List<TerminalCommandCodes> { TerminalCommandCodes.CMD_CANCEL },
                new Dictionary<TerminalCommandCodes, string> { { TerminalCommandCodes.CMD_WantTakeOrder, "Беру" } },
                "17", (short)0, TerminalState.Unknown, null, (short)0, 0, (short)0, 0, false, false);
            CustomizingListViewDescriptor shown = null;
            var server = new TaxiServerRepresenter();
            server.OnShowCustomList += descriptor => shown = descriptor;

            // The assertions right after this call rely on OnShowCustomList having been raised
            // before ProcessRecivedPacket returns.
            server.ProcessRecivedPacket(JavaPacketFactory.GetPacket(sent.GetBytes()));

            Assert.NotNull(shown);
            Assert.Equal(12, shown.ListId);
            Assert.Equal("Районы", shown.Caption);
            Assert.Equal(TerminalCommandCodes.Unknown, shown.MiddleButton);
            Assert.Equal("Беру", shown.ButtonText[TerminalCommandCodes.CMD_WantTakeOrder]);
            Assert.Equal(3, shown.ListItems.Count);
            var first = Assert.IsType<CustomListItem>(shown.ListItems[0]);
            Assert.Equal("Центр", first.StringValue);
            // No colour is given for this item, so 1 is what a plain item carries after the round
            // trip.
            Assert.Equal(1, first.Extra_ColorId);
            var checkBox = Assert.IsType<CustomListItem_CheckBox>(shown.ListItems[1]);
            Assert.Equal("cb", checkBox.KeyValue);
            Assert.Equal("Багаж", checkBox.StringValue);
            Assert.True(checkBox.IsChecked);
            var table = Assert.IsType<CustomListItem_Table>(shown.ListItems[2]);
            Assert.Equal(TerminalTableId.Areas, table.IdTable);
            Assert.Equal(55, table.DataHash);
        }

        [Theory]
        [InlineData(TaxometerCalcType.ConsiderNextPeriod, 200)]
        [InlineData(TaxometerCalcType.ConsiderLastPeriod, 170)]
        public void TaxometerChargesWholeKilometresBeyondTheIncludedOnesAndRoundsTheFareUp(TaxometerCalcType calcType, double fare)
        {
            // 33 per km, 2 km included, 100 minimum, the fare rounded up to tens.
            var tariff = new TaxometerOptionsOnTerminal(100, 0, TaxometerCalculateMode.ByKM, 0, 33, 1, 2, 10, 1, 0, 0, 0, 0, 0, 0, 1, 0,
                RuleType.Math, 1, RuleType.Math, 0.1, RuleType.Up, 10, calcType, "Город");
            // Init, then Distance, then Recalc; TotalCost is read only after Recalc. The minimum
            // of 100 is not added to the kilometre charge, since both expected fares exceed it.
            tariff.Init();
            tariff.Distance = 7.3;

            tariff.Recalc();

            // 5.3 km beyond the included ones: 6 km (198, rounded up to 200) or 5 km (165, to 170).
            Assert.Equal(fare, tariff.TotalCost);
        }

        [Fact]
        public void FareJustAboveAStepIsRoundedUpToTheNextStep()
        {
            // 33 per km in fact beyond 2 included: 9.1 km cost 300.3, up to tens 310.
            var tariff = new TaxometerOptionsOnTerminal(100, 0, TaxometerCalculateMode.ByKM, 0, 33, 1, 2, 10, 1, 0, 0, 0, 0, 0, 0, 1, 0,
                RuleType.Math, 1, RuleType.Math, 0.1, RuleType.Up, 10, TaxometerCalcType.InFact, "Город");
            tariff.Init();
            // Even if 11.1 minus 2 comes out a hair under 9.1 in floating point, 33 times it is
            // still above 300, so rounding up gives 310.
            tariff.Distance = 11.1;

            tariff.Recalc();

            Assert.Equal(310, tariff.TotalCost);
        }

        [Fact]
        public void WaitingCostIsTheThresholdFeePlusEachMinuteBeyondRoundedUp()
        {
            // First 5 minutes for 50, then 7 per minute, minutes rounded to whole, the sum up to tens.
            var waiting = new PricingAlgorithmTimeParamsHolder(true, 50, 5, 7, 1, RuleType.Math, 1, RuleType.Up, 10);

            // 3 minutes lies within the first 5, so only the 50 threshold fee is charged.
            Assert.Equal(50, PricingAlgorithmTimeParamsHolderUtils.Calculate(waiting, 3));
            // 7.6 minutes leaves 3 whole minutes beyond the five: 3 times 7 is 21, plus 50 is 71,
            // and rounding up to tens gives 80.
            Assert.Equal(80, PricingAlgorithmTimeParamsHolderUtils.Calculate(waiting, 7.6));
        }

        [Fact]
        public void OrderJournalIsSavedAndLoadedBackWithItsPendingSteps()
        {
            var tookOrder = new DateTime(2024, 3, 5, 10, 0, 0);
            var hasLeft = new DateTime(2024, 3, 5, 10, 4, 0);
            // OrderJournal is static, so it is cleared first to keep earlier steps from other
            // tests out of the saved file.
            OrderJournal.ResetJournal();
            OrderJournal.IdOrder = "A-17";
            OrderJournal.TookOrder = tookOrder;
            OrderJournal.HasLeft = hasLeft;
            OrderJournal.TotalCost = 350;
            OrderJournal.Save(null);
            Assert.True(File.Exists(PlatformUtils.GetAppPath() + "OrderJournalStore.dat"));

            OrderJournal.ResetJournal();
            // By the time GetUnsendData returns, the fields cleared by ResetJournal have been read
            // back from the saved file, and the pending keys are the two steps given times,
            // TookOrder first.
            var pending = OrderJournal.GetUnsendData();

            Assert.Equal("A-17", OrderJournal.IdOrder);
            Assert.Equal(tookOrder, OrderJournal.TookOrder);
            Assert.Equal(hasLeft, OrderJournal.HasLeft);
            Assert.Equal(350, OrderJournal.TotalCost);
            Assert.Equal(new List<OrderJournalPart> { OrderJournalPart.TookOrder, OrderJournalPart.HasLeft }, new List<OrderJournalPart>(pending.Keys));
            // Leaves an emptied journal in the file so this order does not carry over to later
            // tests.
            OrderJournal.ResetJournal();
            OrderJournal.Save(null);
        }
    }
}
