/*
 * Runs the plugin's commands end to end through TestApplication, which answers their dialogs and
 * builds ducts and units in an in-memory Revit document. Each test sets a selection, runs a
 * command or a BelviLixMgr call and checks the resulting units through Values or through the
 * messages the dialogs collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins;
using BelviLix.Plugins.Application.AHU;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Revit;
using BelviLix.Plugins.Revit.AHU;
using Welvidor.RevitCommonUtils;
using Xunit;

public class JobTests
{
    /// <summary>
    /// xUnit builds a new JobTests for each test, so each test gets its own document, with element
    /// ids counting from 1, and its own message list.
    /// </summary>
    private readonly TestApplication app = new TestApplication();

    private static double[] Values(BaseBelviLixAhu ahu)
    {
        // Rounded to six decimals because duct values are divided into internal units and read
        // back with floating-point residue; the order is supply flow, exhaust flow, supply drop,
        // exhaust drop.
        return new[] { ahu.SupplyAirFlow, ahu.ExhaustAirFlow, ahu.SupplyPressureDrop, ahu.ExhaustPressureDrop }.Select(v => Math.Round(v, 6)).ToArray();
    }

    [Fact]
    public void InsertTakesTheLargestAirFlowAndSummedPressureDropPerSideOfThePickedDucts()
    {
        // Supply ducts give the larger flow 500 and drops 60 + 40 = 100; exhaust and return ducts
        // give 450 and 30 + 20 = 50; the Other Air duct must count on neither side.
        app.Select(app.Duct("Supply Air", 500, 60), app.Duct("Supply Air", 300, 40), app.Duct("Exhaust Air", 450, 30), app.Duct("Return Air", 200, 20), app.Duct("Other Air", 900, 90));
        Guid session = app.CustomerData.SessionGuid;
        bool validateSystems = true;

        PluginAhu ahu = (PluginAhu)app.CommandInsertAhu(ref validateSystems, app.CustomerData).Ahus.Single();

        Assert.Equal(new double[] { 500, 450, 100, 50 }, Values(ahu));
        // The command is expected to clear the flag passed by reference and to renew the session.
        Assert.False(validateSystems);
        Assert.NotEqual(session, app.CustomerData.SessionGuid);
        Assert.All(new[] { app.CustomerData.WebApplicationUrl, app.CustomerData.XMLDownloadUrl }, url => Assert.StartsWith("https://units.example/ProUnit/", url));

        app.Select();
        Assert.Equal(new double[4], Values(app.CommandInsertAhu(ref validateSystems, app.CustomerData).Ahus.Single()));
    }

    [Fact]
    public void ImportPlacesEachUnitOfAFileFromItsFamilyWithItsData()
    {
        // GetTempFileName creates an empty file, so the family path exists, which is all the
        // document's LoadFamily checks before naming the family after the file.
        string family = Path.GetTempFileName();
        app.CustomerData.DataFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        AhuProject project = new AhuProject();
        project.Ahus.Add(new PluginAhu { Name = "AHU-1", SupplyAirFlow = 500, ExhaustAirFlow = 450, SupplyPressureDrop = 100, ExhaustPressureDrop = 80, FamilyFile = new Uri(family).AbsoluteUri, TechnicalData = "Rotary heat exchanger" });
        project.Ahus.Add(new PluginAhu { Name = "AHU-2", FamilyFile = new Uri(family).AbsoluteUri });
        List<Type> knownTypes = AhuProject.GetKnownTypes().Concat(BelviLixAhu.GetKnownTypes()).ToList();
        app.AhuFile = Path.GetTempFileName();
        using (Stream stream = File.Create(app.AhuFile))
            project.Save(stream, knownTypes);

        app.CommandImportAhu(app.CustomerData, knownTypes);

        List<BaseBelviLixAhu> placed = app.SelectAll();
        Assert.Equal(new[] { "AHU-1", "AHU-2" }, placed.Select(ahu => ahu.Name));
        Assert.Equal(Values(project.Ahus[0]), Values(placed[0]));
        Assert.Equal("Rotary heat exchanger", placed[0].TechnicalData);
        // The placed element takes the family symbol's name, which is the temporary file's name
        // without its extension.
        Assert.Equal(Path.GetFileNameWithoutExtension(family), ((PluginAhu)placed[0]).Element.Name);
    }

    [Fact]
    public void UpdateSendsTheSelectedUnitsWithTheirDuctworkAndUpdatesThemWithTheAnswer()
    {
        PluginAhu unit = app.Unit(app.CustomerData, 500, 100);
        app.Connect(unit, "Supply Air", 600, 120);
        app.Connect(unit, "Exhaust Air", 550, 90);
        app.Select(unit.Element);

        // The unit itself is dimensioned 500 l/s and 100 Pa, so the expected 600, 550, 120 and 90
        // come from the connected ducts.
        AhuProject sent = app.CommandUpdateAhu(null, app.CustomerData, true);
        Assert.Equal(new double[] { 600, 550, 120, 90 }, Values(sent.Ahus.Single()));

        AhuProject received = new AhuProject();
        received.Ahus.Add(new PluginAhu { Name = "AHU-1B", SupplyAirFlow = 600 });
        app.CommandUpdateAhuPost(sent, received, app.CustomerData);
        BaseBelviLixAhu updated = app.SelectAll().Single();
        // The answer carries no element id; the placed unit is expected to keep its own id while
        // taking the answer's name and air flow.
        Assert.Equal(new object[] { unit.ElementId, "AHU-1B", 600.0 }, new object[] { updated.ElementId, updated.Name, updated.SupplyAirFlow });

        app.Select();
        // With nothing selected the command returns null, and its not found message reaches the
        // ShowMessage override.
        Assert.Null(app.CommandUpdateAhu(null, app.CustomerData, true));
        Assert.Contains("not found", app.Messages.Last());
    }

    [Fact]
    public void ViewShowsTheSelectedUnitsDataOrThatNoneIsFound()
    {
        PluginAhu unit = app.Unit(app.CustomerData, 500, 100);
        app.Select(unit.Element);
        app.CommandViewAhu(app.CustomerData);
        Assert.Equal(unit.Name + "\n\n" + unit.TechnicalData, app.Messages.Last());

        app.Select(app.Duct("Supply Air", 500, 100));
        app.CommandViewAhu(app.CustomerData);
        Assert.Contains("not found", app.Messages.Last());
    }

    [Fact]
    public void SelectGivesOnlyThisManufacturersUnitsAndAPickedComponentStandsForItsUnit()
    {
        PluginAhu unit = app.Unit(app.CustomerData, 500, 100);
        // The fan's SuperComponent is the first unit, so picking the fan should yield that unit;
        // the second unit belongs to another manufacturer id and must be left out.
        PluginAhu other = app.Unit(new CustomerData { ManufacturerId = "other" }, 500, 100);
        FamilyInstance fan = new FamilyInstance(app.UiDoc.Document) { SuperComponent = unit.Element };
        app.Select(fan, other.Element);

        PluginAhu selected = (PluginAhu)BelviLixMgr.SelectBelviLixAhuOrComponent(null, app.UiDoc, "", true, app.CustomerData, false, false).Single();
        Assert.Same(unit.Element, selected.Element);
        Assert.Equal(Values(unit), Values(selected));
        Assert.Empty(BelviLixMgr.SelectBelviLixAhuOrComponent(null, app.UiDoc, "", true, app.CustomerData, false, true));

        app.Select();
        Assert.Empty(BelviLixMgr.SelectBelviLixAhuOrComponent(null, app.UiDoc, "", true, app.CustomerData, false, false));
        // An empty selection gives an empty list, unless the sixth argument is true, when an
        // ApplicationException is expected.
        Assert.Throws<BelviLix.Plugins.ApplicationException>(() => BelviLixMgr.SelectBelviLixAhuOrComponent(null, app.UiDoc, "", true, app.CustomerData, true, false));
    }

    [Fact]
    public void ValidateWarnsWhereTheDuctworkAsksOtherAirFlowsOrMorePressure()
    {
        PluginAhu unit = app.Unit(app.CustomerData, 500, 100);
        app.Connect(unit, "Supply Air", 500, 100);
        app.Connect(unit, "Exhaust Air", 520, 100);
        Assert.True(unit.IsConnectedToDucts() && unit.IsCalculated());
        // An exhaust duct asking 520 l/s against the unit's 500 is expected to raise no warning.
        Assert.Empty(unit.Validate(app.CustomerData, false));

        app.Connect(unit, "Return Air", 530, 10);
        // The return air duct is expected to count on the exhaust side, which then asks 530 l/s
        // and 100 + 10 = 110 Pa against the unit's 500 and 100, hence two exhaust side warnings.
        List<string> warnings = unit.Validate(app.CustomerData, false);
        Assert.Equal(2, warnings.Count);
        Assert.All(warnings, warning => Assert.StartsWith("Solribex air handling unit " + unit.Name + ", exhaust side", warning));
        Assert.Single(unit.Validate(app.CustomerData, true));

        // A connected connector with no flow or system leaves the unit connected but no longer
        // calculated; one that is not connected (IsConnected defaults to false) makes it
        // unconnected.
        unit.Element.MEPModel.ConnectorManager.Connectors.Add(new Connector { IsConnected = true });
        Assert.False(unit.IsCalculated());
        Assert.True(unit.IsConnectedToDucts());
        unit.Element.MEPModel.ConnectorManager.Connectors.Add(new Connector { Flow = 1 });
        Assert.False(unit.IsConnectedToDucts());
    }

    [Fact]
    public void UpdaterCountsThePendingUpdatesOfItsProduct()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        string updaterPath = Path.Combine(folder, "PluginUpdater.exe");
        string updates = Path.Combine(folder, "updates.txt");
        // Deleting first keeps an updates.txt left by an earlier run from being counted;
        // File.Delete does not throw when the file is absent.
        File.Delete(updates);
        Assert.Equal(0, new Updater(updaterPath, "mcrev", "plugin", "ExSelectPro", true).Check());

        // Two lines name mcrev, so the updater exits with 2; with the fifth constructor argument
        // false, Check is expected to give 0 despite the pending updates.
        File.WriteAllLines(updates, new[] { "mcrev 2.1", "other 1.0", "mcrev 2.2" });
        Assert.Equal(2, new Updater(updaterPath, "mcrev", "plugin", "ExSelectPro", true).Check(false));
        Assert.Equal(0, new Updater(updaterPath, "mcrev", "plugin", "ExSelectPro", false).Check());
        File.Delete(updates);
    }

    [Fact]
    public void CommandsNeedAnOpenDocument()
    {
        Assert.Throws<BelviLix.Plugins.ApplicationException>(() => app.InitCommand(new ExternalCommandData { Application = new UIApplication() }));
    }

    [Fact]
    public void ProductKeyNeedsAnId()
    {
        Assert.Equal("id", Assert.Throws<ArgumentNullException>(() => new CQbProductKey(null, 1)).ParamName);
        // An empty id is refused like null, and both report the parameter name id.
        Assert.Equal("id", Assert.Throws<ArgumentNullException>(() => new CQbProductKey("", 1)).ParamName);
        CQbProductKey key = new CQbProductKey("AHU-500", 12);
        Assert.Equal(new object[] { "AHU-500", 12 }, new object[] { key.id, key.partClassId });
    }
}
