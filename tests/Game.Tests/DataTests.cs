/*
 * Checks the game data loaded at start, one loader error path, float parsing under a comma-decimal
 * culture, and a quest's export to a workbook. Errors from a bad XML attribute are caught by
 * redirecting Console.Error. The export is written with SmartXLS to a temporary file and read back
 * with ClosedXML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ClosedXML.Excel;
using SmartXLS;
using UnityEngine;
using Xunit;

// J4, J5: the game's data loaded at start, the loaders' error path, the export to a workbook.
public class DataTests
{
    [Fact]
    public void TheShippedDataLoadsAndAMapGetsItsNodesLinkedByItsPaths()
    {
        StartTests.StartGame();

        // An empty LoadErrors text means no loader reported a problem during StartGame.
        Assert.Equal("", StartTests.LoadErrors.ToString());
        Assert.True(BattleManager.Instance.DataDictionary.Count > 0 && PowercardManager.Instance.DataDictionary.Count > 0);
        Assert.Equal(16, AchievementManager.Instance.sortedList.Count);

        Map map = MapManager.Instance.Get("map_grimwhyte");
        int links = 0;
        // Every neighbor of every node must have a path to it, and links counts them so that a map
        // with no links fails.
        foreach (Node node in map.Nodes)
        {
            List<Node> neighbors = new List<Node>();
            node.GetNeighbors(neighbors);
            foreach (Node next in neighbors)
            {
                Assert.NotNull(node.GetPath(next));
                links++;
            }
        }
        Assert.True(links > 0);
        // The string is formatted with the name Ann.
        Assert.Equal("Welcome, Ann", StringTable.Instance.GetString("fb868db1f80c8d1c4837688c05a0abf0", "Ann"));
    }

    [Fact]
    public void BadDataReachesShowErrorMsgAndABadAttributeTheDefault()
    {
        StartTests.StartGame();
        XmlDocument doc = new XmlDocument();
        // x is not a number and y is 7, so the load reports an error for x yet still reads y, and
        // x keeps 0.
        doc.LoadXml("<Node id='n1' Name='x' x='abc' y='7'><events><event/></events></Node>");
        NodeData node = new NodeData("map_grimwhyte");
        StringWriter errors = new StringWriter();
        TextWriter old = Console.Error;
        // The error text goes to Console.Error, which is captured here and put back after the
        // load.
        Console.SetError(errors);
        node.Load(doc.DocumentElement);
        Console.SetError(old);

        Assert.Contains("Error during XML Loading", errors.ToString());
        Assert.Equal(0f, node.Position.x);
        Assert.Equal(7f, node.Position.y);
    }

    [Fact]
    public void AFloatAttributeReadsTheSameUnderACommaDecimalLocale()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<action duration='2.5'/>");
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes 2.5 as 2,5; the finally puts the culture back even if the query throws.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        float duration;
        try
        {
            XMLHelper.QueryAttribute(doc.DocumentElement, "duration", out duration);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(2.5f, duration);
    }

    // the workbook saved as an .xlsx file and read back
    [Fact]
    public void TheExportWritesAQuestsTextsAsRows()
    {
        StartTests.StartGame();
        WorkBook sheet = new WorkBook();
        QuestManager.Instance.Get("quest_gather").Export(sheet);
        // A unique name in the temp folder keeps runs from sharing a file.
        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".xlsx");
        sheet.writeXLSX(file);

        using (XLWorkbook book = new XLWorkbook(file))
        {
            IXLWorksheet rows = book.Worksheet(1);
            // Three rows are used. Row 1 has the key in column 1, its label in column 2 and its
            // StringTable text in column 3; row 3 holds the summary.
            Assert.Equal(3, rows.LastRowUsed().RowNumber());
            Assert.Equal("Quest Name", rows.Cell(1, 2).GetString());
            Assert.Equal(StringTable.Instance.GetString(rows.Cell(1, 1).GetString()), rows.Cell(1, 3).GetString());
            Assert.Equal("Quest Summary", rows.Cell(3, 2).GetString());
        }
        File.Delete(file);
    }
}
