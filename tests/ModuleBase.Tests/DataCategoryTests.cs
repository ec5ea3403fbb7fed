using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonServiceLocator;
using DB.AndroidDataBase.Model.InfomationModel;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Tool;
using Prism.Events;
using Project.Enums.Data;
using Project.Enums.SocialApp;
using Tests.Shared;
using Xunit;

namespace ModuleBase.Tests
{
    /// <summary>
    /// The category trees of the select and transfer pages: what the user checks is what gets
    /// counted and handed to the transfer.
    /// </summary>
    public class DataCategoryTests
    {
        private sealed class Locator : ServiceLocatorImplBase
        {
            private readonly IEventAggregator _events = new EventAggregator();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return serviceType == typeof(IEventAggregator) ? _events : null;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new object[0];
            }
        }

        static DataCategoryTests()
        {
            WpfTypesForMono.Install();
            Locator locator = new Locator();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// Root with a WiFi category of the given networks, built as the select pages build it.
        /// </summary>
        private static DataCategoryBase CreateTree(out DataCategoryBase wifi, params string[] names)
        {
            DataCategoryBase root = new DataCategoryBase(DataCategory.RootNode, false, false);
            wifi = new DataCategoryBase(DataCategory.WiFi) { Parent = root };
            foreach (string name in names)
            {
                wifi.Child.Add(new DataWiFi { WiFiName = name, OriginalData = name, Parent = wifi, IsDeleted = name.StartsWith("old") });
            }
            wifi.ItemCount = names.Length;
            root.Child.Add(wifi);
            root.RegistCheckChangedEvent();
            return root;
        }

        [Fact]
        public void CheckingACategoryChecksItsItemsAndHandsTheirDataToTheTransfer()
        {
            DataCategoryBase root = CreateTree(out DataCategoryBase wifi, "home", "office", "old cafe");

            wifi.IsChecked = true;

            Assert.All(wifi.Child, item => Assert.True(item.IsChecked));
            Assert.Equal(3, root.Child.Sum(p => p.GetCheckedCount()));
            Assert.Equal(new object[] { "home", "office", "old cafe" }, wifi.GetSelectedItem(false));
            Assert.Equal(new object[] { "old cafe" }, wifi.GetSelectedItem(true));
            Assert.Equal(new object[] { "home", "office" }, wifi.GetSelectedItem(false, 2));
            Assert.Equal(3, wifi.GetiOSCheckedCount());
        }

        [Fact]
        public void CheckingSomeItemsLeavesTheCategoryHalfCheckedAndCountsOnlyThose()
        {
            DataCategoryBase root = CreateTree(out DataCategoryBase wifi, "home", "office", "old cafe");

            wifi.Child[1].IsChecked = true;

            Assert.Null(wifi.IsChecked);
            Assert.Equal(1, wifi.GetCheckedCount());
            Assert.Equal(new object[] { "office" }, wifi.GetSelectedItem(false));

            wifi.Child[0].IsChecked = true;
            wifi.Child[2].IsChecked = true;
            Assert.True(wifi.IsChecked);

            wifi.IsChecked = false;
            Assert.Equal(0, root.Child.Sum(p => p.GetCheckedCount()));
            Assert.Empty(wifi.GetSelectedItem(false));
            Assert.Equal(0, wifi.GetiOSCheckedCount());
        }

        [Fact]
        public void ItemsHiddenBySearchOrFilterStayCheckedAndCounted()
        {
            CreateTree(out DataCategoryBase wifi, "home", "office", "old cafe");
            wifi.IsChecked = true;

            wifi.SearchData("OFF");
            Assert.Equal(new[] { "office" }, wifi.Child.Cast<DataWiFi>().Select(p => p.WiFiName));
            Assert.Equal(3, wifi.GetCheckedCount());
            Assert.Equal(3, wifi.GetSelectedItem(false).Count);

            wifi.FilterData(2);
            Assert.Equal(new[] { "old cafe" }, wifi.Child.Cast<DataWiFi>().Select(p => p.WiFiName));
            Assert.Equal(1, wifi.GetDeletedCount());

            wifi.FilterData(0);
            Assert.Equal(3, wifi.Child.Count);

            // On the messages category, a chat found by its own last text shows all its messages,
            // whatever an earlier search left of them.
            DataCategoryBase messages = new DataCategoryBase(DataCategory.Message);
            foreach (string[] texts in new[] { new[] { "Where to?", "At the library" }, new[] { "Movie tonight?", "Bring the tickets" } })
            {
                DataChat chat = new DataChat(DataCategory.Message) { Descrition = texts[1], Parent = messages };
                foreach (string text in texts)
                {
                    chat.Child.Add(new DataChat(DataCategory.Message) { MsgText = text, Parent = chat });
                }
                messages.Child.Add(chat);
            }
            messages.SearchData("library");
            Assert.Equal(new[] { 2 }, messages.Child.Select(c => c.Child.Count));
            messages.SearchData("tickets");
            Assert.Equal(new[] { "Movie tonight?", "Bring the tickets" }, messages.Child.Single().Child.Cast<DataChat>().Select(m => m.MsgText));
        }

        [Fact]
        public void AndroidCallCodesGiveTheCallTypesTheCallLogRowShows()
        {
            MethodInfo match = typeof(AndroidDataService).GetMethod("MatchCallLogType", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null);
            AndroidDataService service = new AndroidDataService("EMU1");

            Assert.Equal(CallEnum.IncomingCall, match.Invoke(service, new object[] { "1" }));
            Assert.Equal(CallEnum.OutgoingCall, match.Invoke(service, new object[] { "2" }));
        }

        [Fact]
        public void ARecoveredAndroidTextChatHandsOnOnlyItsCheckedMessages()
        {
            SMSMessageDALModel first = new SMSMessageDALModel(), second = new SMSMessageDALModel();
            DataCategoryBase root = new DataCategoryBase(DataCategory.RootNode, false, false);
            DataCategoryBase messages = new DataCategoryBase(DataCategory.Message) { Parent = root };
            DataChat chat = new DataChat(DataCategory.Message) { OriginalData = new SMSChatDALModel { MessageList = { first, second } }, Parent = messages, IsDeleted = true };
            chat.Child.Add(new DataChat(DataCategory.Message) { OriginalData = first, Parent = chat, IsDeleted = true });
            chat.Child.Add(new DataChat(DataCategory.Message) { OriginalData = second, Parent = chat, IsDeleted = true });
            messages.Child.Add(chat);
            root.Child.Add(messages);
            root.RegistCheckChangedEvent();

            chat.Child[1].IsChecked = true;

            SMSChatDALModel handed = Assert.IsType<SMSChatDALModel>(Assert.Single(messages.GetSelectedItem(true)));
            Assert.Same(second, Assert.Single(handed.MessageList));
        }
    }
}
