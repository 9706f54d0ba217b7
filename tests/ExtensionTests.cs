/*
 * Tests the Excel, sorting and DES helpers. Export and Import run as a round trip on .xlsx and
 * .xls, on an NPOI workbook whose header skips cells, and with a drop-down list.
 * ObjectPropertyCompare is tried on string, null and number properties in both directions, and DES
 * on a date-shaped key.
 */
using Garretor.User.Entities;
using Garretor.User.Entities.User;
using Garretor.User.Extensions;
using NPOI.XSSF.UserModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace Garretor.User.Tests
{
    public class ExtensionTests
    {
        private static readonly string Folder = Directory.CreateTempSubdirectory("garretor-excel").FullName;

        private static DataTable Table()
        {
            // Columns added without a type are string columns, so the 2 of the second row is
            // stored as the text "2". That is why the round trip expects "2" and not a number.
            var table = new DataTable();
            table.Columns.Add("Username");
            table.Columns.Add("Role");
            table.Rows.Add("amy", "管理员");
            table.Rows.Add("ben", 2);
            return table;
        }

        [Theory]
        [InlineData("users.xlsx")]
        [InlineData("users.xls")]
        public void Export_then_import_gives_back_headers_and_cells(string name)
        {
            var file = Path.Combine(Folder, name);
            // Export must return 3 for this table: the header row plus two data rows.
            Assert.Equal(3, ExcelExtension.Export(file, Table()));

            var table = ExcelExtension.Import(file, 0);
            // The first sheet row comes back as the column names, not as a data row.
            Assert.Equal(new[] { "Username", "Role" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "amy", "管理员", "ben", "2" }, table.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
            // Import without a sheet index gives one table per sheet. In the single one,
            // Rows[1][0] is ben, the second data row.
            Assert.Equal("ben", Assert.Single(ExcelExtension.Import(file)).Rows[1][0]);
        }

        [Fact]
        public void Import_keeps_each_value_under_its_header_when_the_header_leaves_cells_out()
        {
            var file = Path.Combine(Folder, "gaps.xlsx");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet();
            // Header cells sit at columns 1 and 3 and data at 1 to 3, so v2 has no header above it
            // and column 0 is empty.
            sheet.CreateRow(0).CreateCell(1).SetCellValue("Username");
            sheet.GetRow(0).CreateCell(3).SetCellValue("Role");
            var row = sheet.CreateRow(1);
            for (int j = 1; j < 4; j++)
                row.CreateCell(j).SetCellValue("v" + j);
            using (var stream = File.Create(file))
                workbook.Write(stream);

            foreach (var table in new[] { ExcelExtension.Import(file, 0), ExcelExtension.Import(file)[0] })
            {
                Assert.Equal(new object[] { "v1", "v3" }, new[] { table.Rows[0]["Username"], table.Rows[0]["Role"] });
                // The value under no header must still come through, as the third column after the
                // two named ones.
                Assert.Equal("v2", table.Rows[0][2]);
            }
        }

        [Fact]
        public void Export_with_a_drop_down_puts_the_list_on_that_column_and_refuses_other_file_types()
        {
            var file = Path.Combine(Folder, "roles.xlsx");
            Assert.Equal(3, ExcelExtension.Export(file, Table(), 1, new[] { "操作员", "管理员" }));

            using var stream = File.OpenRead(file);
            var validation = Assert.Single(new XSSFWorkbook(stream).GetSheetAt(0).GetDataValidations());
            Assert.Equal(new[] { "操作员", "管理员" }, validation.ValidationConstraint.ExplicitListValues);
            // The list must cover column 1 alone, as both first and last column.
            Assert.Equal(1, validation.Regions.CellRangeAddresses[0].FirstColumn);
            Assert.Equal(1, validation.Regions.CellRangeAddresses[0].LastColumn);
            // A .csv name must give -1 instead of a row count.
            Assert.Equal(-1, ExcelExtension.Export(Path.Combine(Folder, "users.csv"), Table()));
        }

        [Fact]
        public void Property_compare_sorts_strings_and_numbers_both_ways_nulls_first()
        {
            var list = new List<UserInfo>
            {
                new UserInfo { Username = "b", Remark = "x", Index = 2 },
                new UserInfo { Username = "c", Remark = null, Index = 10 },
                new UserInfo { Username = "a", Remark = "y", Index = 1 }
            };
            var properties = TypeDescriptor.GetProperties(typeof(UserInfo));

            // Ascending Remark puts c's null first, then x (b) and y (a), giving cba.
            list.Sort(new ObjectPropertyCompare<UserInfo>(properties["Remark"], ListSortDirection.Ascending));
            Assert.Equal("cba", string.Concat(list.Select(u => u.Username)));
            // Descending Index orders 10, 2, 1 as cba. Compared as text, 2 would rank above 10 and
            // give bca, so this shows numbers are compared as numbers.
            list.Sort(new ObjectPropertyCompare<UserInfo>(properties["Index"], ListSortDirection.Descending));
            Assert.Equal("cba", string.Concat(list.Select(u => u.Username)));
            list.Sort(new ObjectPropertyCompare<UserInfo>(properties["Index"], ListSortDirection.Ascending));
            Assert.Equal("abc", string.Concat(list.Select(u => u.Username)));
            list.Sort(new ObjectPropertyCompare<UserInfo>(properties["Username"], ListSortDirection.Descending));
            Assert.Equal("cba", string.Concat(list.Select(u => u.Username)));
        }

        [Fact]
        public void Des_encryption_round_trips_with_the_date_key()
        {
            var stored = EncryptExtension.DesEncrypt("3#密码pw#1", "20261213140501");

            Assert.NotEqual("3#密码pw#1", stored);
            Assert.Equal("3#密码pw#1", EncryptExtension.DesDecrypt(stored, "20261213140501"));
            // Only one digit of the key differs, and decrypting with it must not give the plain
            // text back.
            Assert.NotEqual("3#密码pw#1", EncryptExtension.DesDecrypt(stored, "20261214140501"));
        }
    }
}
