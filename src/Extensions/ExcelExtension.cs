/*
 * Converts Excel workbooks to and from DataTables with NPOI, picking the .xlsx (XSSF) or .xls
 * (HSSF) model by searching the file name. Import treats row 0 of a sheet as column names and each
 * later row as a DataRow whose columns line up with sheet column indices, with formula cells
 * replaced by their evaluated values. Export writes a DataTable as a header row plus text cells on
 * a new sheet and returns the number of rows written; the four-argument overload also attaches a
 * dropdown list to one column. Errors are written to debug output and reported as null or -1
 * rather than thrown.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;

namespace Garretor.User.Extensions
{
    /// <summary>
    /// Excel操作
    /// </summary>
    public static class ExcelExtension
    {
        #region 导入为Table类型
        /// <summary>
        /// Excel导入 返回DataTable
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <param name="Index">导入的是第几个表</param>
        /// <returns></returns>
        public static DataTable Import(string fileName, int Index)
        {
            // startRow is assigned once the header has been read and marks the first data row.
            DataTable dt = new DataTable();
            int startRow = 0;
            try
            {
                // ".xlsx" is tested before ".xls" because ".xls" also matches inside ".xlsx". If
                // the name contains neither, wk stays null, GetSheetAt throws, and the catch
                // returns null. IndexOf > 0 also ignores a match at position 0.
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook wk = null;
                    IFormulaEvaluator evaluator = null;
                    //xlsx数据读入workbook
                    if (fileName.IndexOf(".xlsx") > 0)
                    {
                        wk = new XSSFWorkbook(fs);
                        evaluator = new XSSFFormulaEvaluator(wk);
                    }
                    else if (fileName.IndexOf(".xls") > 0) //xls数据读入workbook
                    {
                        wk = new HSSFWorkbook(fs);
                        evaluator = new HSSFFormulaEvaluator(wk);
                    }

                    ISheet sheet = wk.GetSheetAt(Index);
                    if (sheet != null)
                    {
                        // If row 0 is empty, headerRow is null and the next line throws, so the
                        // whole import returns null.
                        IRow headerRow = sheet.GetRow(0);
                        // LastCellNum is one past the last cell index. With header cells in A, B
                        // and C it is 3, and columns 0 to 2 are created.
                        int cellCount = headerRow.LastCellNum;

                        //循环整个表格中第一行的所有列
                        for (int j = 0; j < cellCount; j++)
                        {
                            //解析头部信息
                            ICell cell = headerRow.GetCell(j);
                            if (cell != null)
                            {
                                // StringCellValue throws on a numeric header cell, which aborts
                                // the import. DataTable also rejects two columns with the same
                                // name, so duplicate header texts end the import with null too.
                                string cellValue = cell.StringCellValue;
                                if (cellValue != null)
                                {
                                    DataColumn column = new DataColumn(cellValue);
                                    dt.Columns.Add(column);
                                }
                            }
                            else
                                dt.Columns.Add(new DataColumn());
                        }

                        // Data starts on the row after the first physical row. For a sheet whose
                        // first row is 0, rows 1 to LastRowNum are read.
                        startRow = sheet.FirstRowNum + 1;

                        //最后一行的标号 
                        int rowCount = sheet.LastRowNum;
                        //循环整个表格中的所有行
                        for (int i = startRow; i <= rowCount; ++i)
                        {
                            //解析每一行
                            IRow row = sheet.GetRow(i);
                            // Rows missing from the sheet add no DataRow, so the table can have
                            // fewer rows than the sheet's row span.
                            if (row == null) continue;
                            DataRow dataRow = dt.NewRow();

                            //循环解析每一行中的每一列
                            for (int j = row.FirstCellNum; j < cellCount; j++)
                            {
                                // Cells whose text is empty or whitespace are left as DBNull.
                                if (row.GetCell(j) != null && row.GetCell(j).ToString().Trim() != string.Empty)
                                {
                                    //判断是不是关联了其他单元格的数据
                                    if (row.GetCell(j).CellType == CellType.Formula)
                                    {
                                        //得到关联的数据
                                        var value = evaluator.Evaluate(row.GetCell(j));
                                        //判断类型转换
                                        if (value.CellType == CellType.Numeric)
                                        {
                                            // The columns were created without a type, so they are
                                            // string columns and this double is stored as text.
                                            // Boolean or error results match neither branch and
                                            // leave the cell DBNull.
                                            dataRow[j] = value.NumberValue;
                                        }
                                        else if (value.CellType == CellType.String)
                                        {
                                            // Double quotes are stripped, so a result of say "hi"
                                            // is stored as say hi.
                                            dataRow[j] = value.StringValue.Replace("\"", string.Empty);
                                        }
                                    }
                                    else
                                        dataRow[j] = row.GetCell(j).ToString().Replace("\"", string.Empty);
                                }
                            }

                            dt.Rows.Add(dataRow);
                        }
                    }

                    // A sheet with only a header yields a table with columns and no rows.
                    return dt;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
                // Failure is signalled by null, not by an empty table.
                return null;
            }
        }
        /// <summary>
        /// Excel导入 返回数据集
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <returns></returns>
        public static List<DataTable> Import(string fileName)
        {
            // Applies the same header and row parsing as the single-sheet overload to every sheet
            // in workbook order. A failure on any sheet, such as one with an empty first row,
            // discards all sheets and returns null.
            List<DataTable> dtlist = new List<DataTable>();
            int startRow = 0;
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook wk = null;
                    IFormulaEvaluator evaluator = null;
                    //xlsx数据读入workbook
                    if (fileName.IndexOf(".xlsx") > 0)
                    {
                        wk = new XSSFWorkbook(fs);
                        evaluator = new XSSFFormulaEvaluator(wk);
                    }
                    else if (fileName.IndexOf(".xls") > 0) //xls数据读入workbook
                    {
                        wk = new HSSFWorkbook(fs);
                        evaluator = new HSSFFormulaEvaluator(wk);
                    }

                    //多表循环导入
                    for (int tableIndex = 0; tableIndex < wk.NumberOfSheets; tableIndex++)
                    {
                        DataTable data = new DataTable();
                        var sheet = wk.GetSheetAt(tableIndex);
                        // Setting the sheet name as the table name lets callers tell the tables
                        // apart.
                        data.TableName = sheet.SheetName; //表名
                        if (sheet != null)
                        {
                            IRow headerRow = sheet.GetRow(0);//头部数据处理
                            int cellCount = headerRow.LastCellNum;

                            //循环整个表格中第一行的所有列
                            for (int j = 0; j < cellCount; j++)
                            {
                                //解析头部信息
                                ICell cell = headerRow.GetCell(j);
                                if (cell != null)
                                {
                                    string cellValue = cell.StringCellValue;
                                    if (cellValue != null)
                                    {
                                        DataColumn column = new DataColumn(cellValue);
                                        data.Columns.Add(column);
                                    }
                                }
                                else
                                    data.Columns.Add(new DataColumn());
                            }
                            // Worked out again for each sheet, so every sheet's data starts after
                            // its own first row.
                            startRow = sheet.FirstRowNum + 1;
                            //行数据处理
                            //最后一行的标号 
                            int rowCount = sheet.LastRowNum;
                            //循环整个表格中的所有行
                            for (int i = startRow; i <= rowCount; ++i)
                            {
                                //解析每一行
                                IRow row = sheet.GetRow(i);
                                if (row == null) continue;
                                DataRow dataRow = data.NewRow();

                                //循环解析每一行中的每一列
                                for (int j = row.FirstCellNum; j < cellCount; j++)
                                {
                                    if (row.GetCell(j) != null && row.GetCell(j).ToString().Trim() != string.Empty)
                                    {
                                        //判断是不是关联了其他单元格的数据
                                        if (row.GetCell(j).CellType == CellType.Formula)
                                        {
                                            //得到关联的数据
                                            var value = evaluator.Evaluate(row.GetCell(j));
                                            //判断类型转换
                                            if (value.CellType == CellType.Numeric)
                                            {
                                                dataRow[j] = value.NumberValue;
                                            }
                                            else if (value.CellType == CellType.String)
                                            {
                                                dataRow[j] = value.StringValue.Replace("\"", string.Empty);
                                            }
                                        }
                                        else
                                            dataRow[j] = row.GetCell(j).ToString().Replace("\"", string.Empty);
                                    }
                                }

                                data.Rows.Add(dataRow);
                            }
                        }
                        // Every sheet is added, header-only ones included, so the list has one
                        // table per sheet.
                        dtlist.Add(data);
                    }

                    return dtlist;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }

        #endregion
        #region 导出为
        /// <summary>
        /// Excel导出 返回写入的行数
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <param name="data">数据源</param>
        /// <returns></returns>
        public static int Export(string fileName, DataTable data)
        {
            // startRow tracks the next sheet row to write and, at the end, the number of rows
            // written.
            int startRow = 0;
            int i = 0;
            int j = 0;
            IWorkbook wk = null;
            // FileMode.Create truncates or creates the file before the extension check. An
            // unsupported name therefore leaves an empty file behind and returns -1.
            ISheet ws = null;
            using FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);//文件读写方式

            if (fileName.IndexOf(".xlsx") > 0) wk = new XSSFWorkbook(); //2007版本数据模型创建
            else if (fileName.IndexOf(".xls") > 0) wk = new HSSFWorkbook();//2003版本数据模型创建
            try
            {
                if (wk != null)
                {
                    ws = wk.CreateSheet();//数据模型中创建工作表
                }
                else
                {
                    // -1 here means the file name matched neither extension.
                    return -1;
                }

                //---写入数据---start
                IRow rowHead = ws.CreateRow(0);//第一行：表头
                for (j = 0; j < data.Columns.Count; j++)
                {
                    // Row 0 gets the DataTable's column names in column order.
                    rowHead.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                }

                startRow = 1;             //数据行从第二行开始
                for (i = 0; i < data.Rows.Count; i++)
                {
                    //数据行
                    IRow rowBody = ws.CreateRow(startRow);//一行一行的创建
                    for (j = 0; j < data.Columns.Count; j++)
                    {

                        // Every value is written as a string cell through ToString. Numbers and
                        // dates become text, and DBNull becomes an empty string.
                        rowBody.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());//单元格逐一赋值 
                    }

                    startRow++;
                }
                //---写入数据---end
                //将数据转成字节流写入对应的EXCEL文件里并且关闭
                wk.Write(fs, true);
                fs.Close();
                // The count includes the header row: three data rows give 4, and an empty table
                // gives 1.
                return startRow;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }
        /// <summary>
        /// Excel导出 带下拉条 返回写入的行数
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <param name="data">数据源</param>
        /// <param name="col">添加下拉框的列</param>
        /// <param name="vals">下拉框值集合</param>
        /// <returns></returns>
        public static int Export(string fileName, DataTable data, int col, string[] vals)
        {
            // Writes rows exactly like the two-argument Export, then restricts column col to the
            // values in vals.
            int startRow = 0;
            int i = 0;
            int j = 0;
            IWorkbook wk = null;
            ISheet ws = null;
            using FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);//文件读写方式

            if (fileName.IndexOf(".xlsx") > 0) wk = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) wk = new HSSFWorkbook();
            try
            {
                if (wk != null)
                {
                    ws = wk.CreateSheet();
                }
                else
                {
                    return -1;
                }

                //---写入数据---start
                IRow rowHead = ws.CreateRow(0);//第一行：表头
                for (j = 0; j < data.Columns.Count; j++)
                {
                    rowHead.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                }

                startRow = 1;             //数据行从第二行开始
                for (i = 0; i < data.Rows.Count; i++)
                {
                    //数据行
                    IRow rowBody = ws.CreateRow(startRow);
                    for (j = 0; j < data.Columns.Count; j++)
                    {
                        rowBody.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                    }

                    startRow++;
                }
                //---写入数据---end
                CellRangeAddressList cellRegions = new CellRangeAddressList(1, 65535, col, col);//给指定列表头下面的所有单元格添加下拉框
                IDataValidation dataValidate = null;
                if (fileName.IndexOf(".xlsx") > 0)
                {
                    // The cast is valid because ws was created from an XSSFWorkbook in this
                    // branch.
                    XSSFDataValidationHelper helper = new XSSFDataValidationHelper((XSSFSheet)ws);
                    dataValidate = helper.CreateValidation(helper.CreateExplicitListConstraint(vals), cellRegions);//给单元格附上下拉框的具体内容
                }
                else if (fileName.IndexOf(".xls") > 0)
                {
                    // The .xls model builds the list constraint and validation directly, without a
                    // helper.
                    DVConstraint constraint = DVConstraint.CreateExplicitListConstraint(vals);
                    dataValidate = new HSSFDataValidation(cellRegions, constraint);
                }
                // dataValidate is set here because a non-null wk means one of the two extension
                // branches above matched. The error box appears when a typed value is not in the
                // list.
                dataValidate.CreateErrorBox("输入不合法", "请选择下拉列表内容");//设置输入信息错误时的弹出提示
                dataValidate.ShowPromptBox = true;
                // The validation is attached before Write so it is saved into the file.
                ws.AddValidationData(dataValidate);
                //将数据转成字节流写入对应的EXCEL文件里并且关闭
                wk.Write(fs, true);
                fs.Close();
                return startRow;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }
        #endregion
    }
}
