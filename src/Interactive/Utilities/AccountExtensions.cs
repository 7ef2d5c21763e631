/*
 * Shows accounts as rows of a TableView and keeps the rows current. ToDataRow adds a row and pairs
 * it with a wrapper that copies the account's fields into it and redraws the view on every
 * PropertyChanged. Cleanup unhooks every wrapper of a table and then empties the table. The shared
 * static dictionary is what ties each row to its wrapper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TorleLix.Common;
using Terminal.Gui;
using Attribute = Terminal.Gui.Attribute;

namespace TorleLix.TUI.Interactive.Utilities
{
    public static class AccountExtensions
    {
        private static readonly Dictionary<DataRow, AccountWrapper> _accountMapping = [];

        public static void ToDataRow(this Account a, TableView tableView)
        {
            var newRow = tableView.Table.NewRow();
            tableView.Table.Rows.Add(newRow);
            _accountMapping.Add(newRow, new AccountWrapper(a, tableView, newRow));
        }

        /// <summary>
        /// Every row must have come from ToDataRow, because the dictionary indexer throws for an
        /// unknown row. Unhooking first stops the accounts from writing into rows that are about to
        /// be cleared.
        /// </summary>
        public static void Cleanup(this DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                _accountMapping[row].Close();
                _accountMapping.Remove(row);
            }

            dt.Clear();
        }

        private class AccountWrapper
        {
            public AccountWrapper(Account acc, TableView ui, DataRow dataRow)
            {
                Acc = acc;
                DataRow = dataRow;
                Ui = ui;
                Update();
                Acc.PropertyChanged += UpdateAccount;
            }

            private Account Acc { get; }

            private DataRow DataRow { get; }

            private TableView Ui { get; }

            /// <summary>
            /// The table must already have these nine columns, since indexing a DataRow by an
            /// unknown column name throws.
            /// </summary>
            private void Update()
            {
                DataRow["Account"] = Acc.Name;
                DataRow["Server"] = Acc.Server;
                DataRow["Guild"] = Acc.GuildName;
                DataRow["Level"] = Acc.Level;
                DataRow["Action"] = Acc.CurrentAction;
                DataRow["IsStarted"] = Acc.IsStarted;
                DataRow["Class"] = Acc.ClassString;
                DataRow["Gold"] = Acc.Gold;
                DataRow["ALU"] = Acc.ALUString;
                Ui.Update();
            }

            private void UpdateAccount(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                Update();
            }

            internal void Close()
            {
                Acc.PropertyChanged -= UpdateAccount;
            }
        }
    }
}
