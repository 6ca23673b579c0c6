/*
 * Splits a JSON-layout body CSV into one CSV per person Id, written next to the source file. The
 * first pass parses every Body cell and collects the distinct Ids. Any parse error in that pass
 * stops the run before any file is written. The second pass writes one file per Id, copying every
 * source row in order. The only change is the Body cell, reduced to that person's entries, so all
 * output files keep the source's row count and timing columns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Newtonsoft.Json.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using Formatting = Newtonsoft.Json.Formatting;

namespace Components.Component
{
    /// <summary>
    /// Grasshopper component whose only effects are the files it writes and its status and warning
    /// messages; it produces no geometry.
    /// </summary>
    public class SplitCsvById : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SplitCsvById class.
        /// </summary>
        public SplitCsvById()
          : base("SplitCsvById", "SplitCSV", "根据ID拆分服务器保存的CSV文件", "BodyAnalytics", "Processing")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("FilePath", "Path", "CSV文件路径", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Status", "S", "处理状态", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string csvPath = string.Empty;
            if (!DA.GetData(0, ref csvPath)) { return; }

            if (!File.Exists(csvPath))
            {
                DA.SetData(0, "文件不存在");
                return;
            }

            var records = Utils2.ReadCsv(csvPath);
            if (records.Count == 0)
            {
                DA.SetData(0, "文件为空");
                return;
            }

            string[] headers = records[0];
            string[] expectedHumanHsiHeaders = new string[] { "Timestamp", "Body", "RCS", "PyMessage", "GhMessage" };
            // Only the JSON layout is accepted; the comparison allows extra columns after the five
            // expected ones.
            if (!String.Join(",", headers).StartsWith(String.Join(",", expectedHumanHsiHeaders)))
            {
                DA.SetData(0, "文件不是Human_HSI类型");
                return;
            }

            int bodyIndex = Array.IndexOf(headers, "Body");
            if (bodyIndex == -1)
            {
                DA.SetData(0, "CSV文件中缺少Body列");
                return;
            }

            // A set, so an Id seen in many frames yields one output file; the order in which files
            // are written is not defined by the set.
            HashSet<int> allPersonIds = new HashSet<int>();

            // 搜集所有出现过的人ID
            for (int i = 1; i < records.Count; i++)
            {
                var row = records[i];
                if (string.IsNullOrWhiteSpace(row[bodyIndex]) || row[bodyIndex] == "[]")
                {
                    continue;
                }

                try
                {
                    var bodies = JArray.Parse(row[bodyIndex]);
                    foreach (var person in bodies)
                    {
                        // Each body must have an integer-convertible Id; a missing or non-numeric
                        // Id throws and is reported as a parse error.
                        int personId = person["Id"].ToObject<int>();
                        allPersonIds.Add(personId);
                    }
                }
                catch (Exception ex)
                {
                    DA.SetData(0, $"解析Body列时出错 @ 第{i}行: {ex.Message}");
                    return;
                }
            }

            // 获取保存目录（CSV文件所在目录）
            string saveDir = Path.GetDirectoryName(csvPath);
            string originalFileName = Path.GetFileName(csvPath);

            // 对每个id创建新csv
            foreach (int currentPersonId in allPersonIds)
            {
                // The Id is prefixed to the source name, e.g. Id 3 and data.csv give 3_data.csv in
                // the same folder. An existing file of that name is overwritten by the
                // StreamWriter.
                string newFileName = $"{currentPersonId}_{originalFileName}";
                string newCsvPath = Path.Combine(saveDir, newFileName);

                // Tracks whether any row of this file received a body for the current Id.
                bool hasWrittenData = false;
                using (var writer = new StreamWriter(newCsvPath))
                using (var csv = new CsvWriter(writer, new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    HasHeaderRecord = true, // 写入标题行
                    Delimiter = ",", // 设置分隔符
                    Quote = '"', // 设置引号
                }))
                {
                    // 写入标题行
                    foreach (var header in headers)
                    {
                        // The header is written by hand from the source row, so columns keep their
                        // original names and order.
                        csv.WriteField(header);
                    }
                    csv.NextRecord();

                    for (int i = 1; i < records.Count; i++)
                    {
                        var row = records[i];
                        // Copied so that replacing the Body cell never alters records, which are
                        // read again for the next Id.
                        string[] newRow = (string[])row.Clone();

                        // 若初始数据为空行
                        if (newRow.All(string.IsNullOrWhiteSpace))
                        {
                            // 原样复制
                            foreach (var field in newRow)
                            {
                                // An all-blank row is passed through unchanged to keep row
                                // alignment with the source.
                                csv.WriteField(field);
                            }
                            csv.NextRecord();
                            continue;
                        }

                        string bodyField = row[bodyIndex];
                        if (string.IsNullOrWhiteSpace(bodyField) || bodyField == "[]")
                        {
                            // Rows with no bodies are normalised to a literal [].
                            newRow[bodyIndex] = "[]";
                        }
                        else
                        {
                            try
                            {
                                // 解析JSON
                                var bodies = JArray.Parse(bodyField);

                                // 提取当前人ID对应的数据
                                var filteredBodies = new JArray();

                                foreach (var person in bodies)
                                {
                                    // For example, a cell holding bodies with Id 3 and Id 5
                                    // becomes an array of just the Id 3 body in 3_data.csv and
                                    // just the Id 5 body in 5_data.csv.
                                    if (person["Id"].ToObject<int>() == currentPersonId)
                                    {
                                        filteredBodies.Add(person);
                                    }
                                }

                                if (filteredBodies.Count > 0)
                                {
                                    hasWrittenData = true; // 至少有一行有数据
                                    // 紧凑
                                    newRow[bodyIndex] = filteredBodies.ToString(Formatting.None);
                                }
                                else
                                {
                                    // Frames where this person is absent still produce a row, with
                                    // an empty array.
                                    newRow[bodyIndex] = "[]";
                                }
                            }
                            catch (Exception ex)
                            {
                                // Here a bad cell does not abort: the row is still written with []
                                // and a warning records the row index.
                                newRow[bodyIndex] = "[]";
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"解析Body列时出错 @ 第{i}行: {ex.Message}");
                            }
                        }

                        // 逐行进行写入
                        foreach (var field in newRow)
                        {
                            csv.WriteField(field);
                        }
                        csv.NextRecord();
                    }

                    // Pushes buffered fields to the writer before the using blocks dispose it and
                    // close the file.
                    csv.Flush();
                }
                // A warning flags a file that received no body data for its person; the final
                // status would overwrite it.
                if (!hasWrittenData)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"文件 {newFileName} 中没有写入任何数据");
                }
            }

            // Set after every file has been written, including files that raised the no-data
            // warning.
            DA.SetData(0, "文件拆分完成");
        }

        /// <summary>
        /// Gets a value indicating whether this instance of Component supports preview or not.
        /// </summary>
        public override bool IsPreviewCapable => false;
        /// <summary>
        /// Gets the Bitmap Icon of the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.split;
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3F5FFBEC-8D80-4BE4-B5D4-87590C2F9691");
    }
}
