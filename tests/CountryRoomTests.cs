/*
 * Exercises the country room through the World test base. Enter loads a scene, Program.Run sends
 * the typed commands a user would, and Seconds or Frames advance play before the assertions read
 * scene objects found by name. The static helpers read what is on screen: TextMesh and TMP text,
 * material colours, poster URLs, the indicator canvas's chart points and its fields (read by name
 * through Get), and the shapes that Draw recorded for each GraphPlotter. Several tests edit France
 * or a plotter's data in place and then reopen a view, so the assertions after such an edit depend
 * on that order of steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calnoro.Graph;
using Calnoro.VME.Media;
using ChartAndGraph;
using MivoRia.Country;
using MivoRia.Data;
using MivoRia.DataImporter;
using MivoRia.DataPod.Factor;
using MivoRia.DataPod.Indicator;
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The country room, its pods and canvases, the wall graphs and the country data.</summary>
public class CountryRoomTests : World
{
    /// <summary>
    /// France is whichever country sits first in CountryRoomScene.Countries. Tests below change its
    /// indicators, factors and scores directly, so later steps in the same test see those edits.
    /// </summary>
    static Country France => CountryRoomScene.Countries[0];

    /// <summary>Taps a pod as the user does and lets the zoom and the tweens end.</summary>
    static void Tap(string pod)
    {
        Program.Run("tapon " + pod);
        Seconds(2);
    }

    /// <summary>
    /// Text reads a TMP_Text and Shown reads a legacy TextMesh. The room uses both kinds, so the
    /// helper must match the component on the named object, because Find&lt;T&gt; looks up that
    /// type.
    /// </summary>
    static string Text(string name) => Find<TMP_Text>(name).text;

    static string Shown(string name) => Find<TextMesh>(name).text;

    /// <summary>
    /// sharedMaterial is read rather than material, so the check sees the colour set on the shared
    /// material without Unity creating an instance copy.
    /// </summary>
    static Color ColorOf(string name) => Find<MeshRenderer>(name).sharedMaterial.color;

    static string PosterUrl(string name)
    {
        var poster = Find<PosterHandler>(name);
        // The two parts are joined with no separator, so urlFolder has to end in a slash for the
        // asserted paths to match.
        return poster.urlFolder + poster.urlFile;
    }

    static IndicatorDataCanvas Canvas() => Find<IndicatorDataCanvas>("Indicator Canvas");

    /// <summary>
    /// The chart comes from the canvas's graph field, read by name through Get and cast. Points
    /// then reads only the series named Player 1.
    /// </summary>
    static GraphChartBase Chart() => (GraphChartBase)Get(Canvas(), "graph");

    static List<(double x, double y)> Points() => Chart().DataSource.Points("Player 1");

    /// <summary>
    /// Ys narrows the points to float so the expected arrays can be written as float literals like
    /// 1.1f.
    /// </summary>
    static float[] Ys() => Points().Select(p => (float)p.y).ToArray();

    /// <summary>
    /// Labels come back in child order under Indicator Buttons, and the tests compare them with the
    /// group's indicator order.
    /// </summary>
    static string[] ButtonLabels() =>
        Find<Transform>("Indicator Buttons").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

    static GameObject NoGraph() => (GameObject)Get(Canvas(), "nographContainer");

    static FactorAttribute[] Bars() => Find<Transform>("Attributes").GetComponentsInChildren<FactorAttribute>();

    /// <summary>
    /// Draw.Drawn holds the shapes per plotter. The reveal test keeps the list from the previous
    /// frame because each frame's lookup can give a new list.
    /// </summary>
    static List<DrawnShape> Drawn(string graph) => Draw.Drawn[Find<GraphPlotter>(graph)];

    /// <summary>The series lines: thickness 0.05 / 10, apart from the axes (0.06) and ticks (0.02).</summary>
    static DrawnShape[] Lines(List<DrawnShape> shapes) =>
        shapes.Where(s => s.Kind == "Polyline" && Math.Abs(s.Size - 0.005f) < 1e-5f).ToArray();

    /// <summary>
    /// The message prints both vectors, so a failed placement shows how far off it was.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");

    [Fact]
    public void RoomFillsFromItsCountry()
    {
        // Entered directly, the room shows its own country, so every expected string and asset
        // name below uses France's values and the fr- prefix.
        Enter("Country Room");

        Assert.Equal("France", Text("Country Name"));
        Assert.Equal("France in figures, films and books.", Text("Intro"));
        Assert.Equal("Paris", Shown("Capital"));
        Assert.Equal("Western Europe", Shown("Region"));
        Assert.Equal("FRANCE", Shown("Country Sign"));
        Assert.Equal("France", Shown("Welcome Name"));

        // Each of the three country colours lands on particular surfaces, while Floor keeps plain
        // white.
        Assert.Equal(France.countryColor1, ColorOf("Wall West"));
        Assert.Equal(France.countryColor2, ColorOf("Ceiling Trim"));
        Assert.Equal(France.countryColor2, ColorOf("Factor Pod 3 Cube"));
        Assert.Equal(France.countryColor3, ColorOf("Carpet"));
        Assert.Equal(Color.white, ColorOf("Floor"));
        // The unlit banner has no _Color: it is skipped, not set (which logs an error).
        Assert.DoesNotContain(log, m => m.Contains("color property"));

        for (int i = 1; i <= 6; i++)
        {
            // Photos 1 to 6 each expect a texture named with the country prefix and that photo's
            // index.
            var photo = Find<MeshRenderer>("Photo " + i).sharedMaterial.mainTexture;
            Assert.Equal("fr-photo-" + i, photo.name);
            // Its handle is held while the photo shows.
            Assert.DoesNotContain(photo, Addressables.Released);
        }
        foreach (var n in new[] { "1a", "1b", "2a", "2b", "3a", "3b" })
        {
            var video = Find<VideoHandler>("Video " + n);
            // The a and b screens of a pair share one file: n[0] is the digit, so Video 1a and
            // Video 1b both expect fr-video-1.
            Assert.Equal("mivoria/fr-video-" + n[0], video.urlFolder + video.urlFile);
        }
        for (int i = 1; i <= 9; i++)
        {
            Assert.Equal($"mivoria/country-rooms/walls/fr-wall-poster-{i}.jpg", PosterUrl("Wall Poster " + i));
        }
        Assert.Equal("mivoria/country-rooms/usn/fr-USNEWS.jpg", PosterUrl("US News Poster"));
        Assert.Equal("mivoria/country-rooms/recipes/fr-recipe.jpg", PosterUrl("Recipe Poster"));
        for (int i = 1; i <= 3; i++)
        {
            // Each of the three OpCo PDF pods has a full document URL and two cover posters, left
            // and right, that carry the same number.
            Assert.Equal($"http://assets.example/mivoria/country-rooms/opcos/fr-OpCo-{i}.pdf", Find<PdfPod>("OpCo PDF " + i).url);
            Assert.Equal($"mivoria/country-rooms/book/fr-OpCo-{i}_left.jpg", PosterUrl($"OpCo PDF {i} Cover Left"));
            Assert.Equal($"mivoria/country-rooms/book/fr-OpCo-{i}_right.jpg", PosterUrl($"OpCo PDF {i} Cover Right"));
        }
        Assert.Equal("http://assets.example/mivoria/country-rooms/recipes/fr-RECIPE.pdf", Find<PdfPod>("Recipe PDF").url);
        // The recipe covers use a fixed file name with no country prefix, unlike the OpCo covers.
        Assert.Equal("mivoria/country-rooms/book/FTS-Recipe-book-cover-left.jpg", PosterUrl("Recipe PDF Cover Left"));
        Assert.Equal("mivoria/country-rooms/book/FTS-Recipe-book-cover-right.jpg", PosterUrl("Recipe PDF Cover Right"));
    }

    [Fact]
    public void PlayersCountryWinsOverTheRoomsOwn()
    {
        Enter("Foyer");
        // Picking a country from the Foyer's Countries menu loads the Country Room. Until waits
        // for the scene switch, and the two seconds let the room fill.
        Program.Run("press Button (Countries)");
        Program.Run("press Germany");
        Until(() => SceneManager.GetActiveScene().name == "Country Room");
        Seconds(2);

        Assert.Equal("Germany", Text("Country Name"));
        Assert.Equal("GERMANY", Shown("Country Sign"));
        Assert.Equal(Color.black, ColorOf("Wall North"));
        Assert.Equal("de-photo-1", Find<MeshRenderer>("Photo 1").sharedMaterial.mainTexture.name);
        // Video 1b expects de-video-1 because the b screen shares the pair's file, as it does for
        // France.
        Assert.Equal("de-video-1", Find<VideoHandler>("Video 1b").urlFile);
        Assert.EndsWith("/de-OpCo-2.pdf", Find<PdfPod>("OpCo PDF 2").url);
        Assert.Equal("mivoria/country-rooms/walls/de-wall-poster-1.jpg", PosterUrl("Wall Poster 1"));

        Tap("Factor Pod 1");
        // Factor scores follow the chosen country too, shown with two decimals.
        Assert.Equal("80.10", Find<TextMesh>("Score").text);
    }

    [Fact]
    public void IndicatorPodOpensItsGroupAndAButtonSwitchesTheChart()
    {
        Enter("Country Room");
        // Indicator Pod 1 opens the Economy group, and its first indicator, GDP Growth, is charted
        // on opening.
        Tap("Indicator Pod 1");

        Assert.Equal("France: Economy", Text("Indicator Group Title"));
        Assert.Equal(new[] { "GDP Growth", "Unemployment" }, ButtonLabels());
        Assert.Equal(new[] { 1.1f, 1.1f, 2.3f, 1.9f, 1.8f, -7.8f, 6.8f }, Ys());
        Assert.Equal("GDP Growth: annual growth of the gross domestic product", Text("Indicator Description"));
        Assert.Equal("%", Text("Y Axis Label"));
        // A fully visible graph container and a hidden no-graph panel mean the selected indicator
        // had values to draw.
        Assert.Equal(1f, Find<CanvasGroup>("Graph Container").alpha);
        Assert.False(NoGraph().activeSelf);

        // Pressing a button redraws the same chart in place, so the points, description and axis
        // label all switch to Unemployment.
        Program.Run("press Unemployment");

        Assert.Equal(new[] { 10.4f, 10.1f, 9.4f, 9.0f, 8.4f, 8.0f, 7.9f }, Ys());
        Assert.Equal("Unemployment: people looking for work", Text("Indicator Description"));
        Assert.Equal("% of labour force", Text("Y Axis Label"));
        // The standard scale: the indicator's own view and divisions.
        var chart = Chart();
        var divisions = chart.GetComponent<VerticalAxis>().MainDivisions;
        Assert.False(chart.ScrollableData.AutomaticVerticallView);
        // Unemployment keeps the fixed view of 0 to 15, with divisions measured in data units of 5
        // and a stored total of 10.
        Assert.Equal((0.0, 15.0), (chart.ScrollableData.VerticalViewOrigin, chart.ScrollableData.VerticalViewSize));
        Assert.Equal(ChartDivisionInfo.DivisionMessure.DataUnits, divisions.Messure);
        Assert.Equal((5f, 10), (divisions.UnitsPerDivision, divisions.Total));
    }

    [Fact]
    public void MagicScaleBoundsTheViewOnWholeDivisions()
    {
        Enter("Country Room");

        // GDP -7.8 .. 6.8 in steps of 2: the lowest point stays in view.
        Tap("Indicator Pod 1");
        var view = Chart().ScrollableData;
        var divisions = Chart().GetComponent<VerticalAxis>().MainDivisions;
        Assert.False(view.AutomaticVerticallView);
        // Worked example: in steps of 2, the lowest value -7.8 goes down to -8 and the highest,
        // 6.8, goes up to 8. That gives origin -8 and size 8 - (-8) = 16, both on whole divisions.
        Assert.Equal((-8.0, 16.0), (view.VerticalViewOrigin, view.VerticalViewSize));
        Assert.Equal((ChartDivisionInfo.DivisionMessure.DataUnits, 2f), (divisions.Messure, divisions.UnitsPerDivision));

        // Population 66.5 .. 67.7 millions (divisor 1e6) in steps of 1.
        Program.Run("press Back");
        Tap("Indicator Pod 2");
        // Population values are divided by 1e6 before plotting, so 66.5 million is charted as
        // 66.5.
        Assert.Equal(66.5, Points()[0].y, 3);
        // Worked example: in steps of 1, 66.5 goes down to 66 and 67.7 goes up to 68, giving
        // origin 66 and size 2.
        Assert.Equal(66.0, view.VerticalViewOrigin, 3);
        Assert.Equal(2.0, view.VerticalViewSize, 3);

        // A divisor below 1 is ignored; past ten steps the axis keeps to ten divisions.
        France.indicators["SP.POP.TOTL"].indicator.yAxisDivisor = 0.5f;
        // Pressing the button again replots with the edited divisor. Since 0.5 is ignored, the raw
        // values are charted and the view starts at the lowest raw point.
        Program.Run("press Population");
        Assert.Equal(66.5e6, Points()[0].y, 0);
        Assert.Equal(66.5e6, view.VerticalViewOrigin, 0);
        // With raw values in the tens of millions, the axis is measured in TotalDivisions fixed at
        // 10 rather than in data units.
        Assert.Equal((ChartDivisionInfo.DivisionMessure.TotalDivisions, 10), (divisions.Messure, divisions.Total));
    }

    [Fact]
    public void NoValuesOrAnEmptyGroupShowsTheNoGraphPanel()
    {
        Enter("Country Room");
        // Pod 3 opens on Renewable Energy, which has no values: the graph container is hidden, the
        // no-graph panel shows and the series is empty.
        Tap("Indicator Pod 3");

        Assert.Equal(new[] { "Renewable Energy", "CO2 Emissions" }, ButtonLabels());
        Assert.True(NoGraph().activeSelf);
        Assert.False(((GameObject)Get(Canvas(), "graphContainer")).activeSelf);
        Assert.Empty(Points());

        // CO2 Emissions has seven values, so the panel follows the selected indicator, not the
        // group as a whole.
        Program.Run("press CO2 Emissions");
        Assert.False(NoGraph().activeSelf);
        Assert.Equal(7, Points().Count);

        // The same pod with its group emptied.
        Canvas().indicatorGroup.indicators = new Indicator[0];
        Program.Run("press Back");
        Tap("Indicator Pod 3");
        Assert.Empty(ButtonLabels());
        Assert.True(NoGraph().activeSelf);
        Assert.Empty(Points());
    }

    [Fact]
    public void FactorPodShowsTitleScoreArcAndAttributeBars()
    {
        Enter("Country Room");
        // Factor Pod 1 is Governance, scored 72.5.
        Tap("Factor Pod 1");

        Assert.Equal("Governance", Text("Factor Title"));
        // Worked example: a score out of 100 sets the arc's end angle to 72.5 / 100 × 2π ≈ 4.555
        // radians, and the text keeps two decimals, 72.50.
        Assert.Equal(0.725f * 2 * MathF.PI, Find<Disc>("Arc").AngRadiansEnd, 3);
        Assert.Equal("72.50", Find<TextMesh>("Score").text);
        var bars = Bars();
        // Each bar is read through its label and value fields, in child order.
        Assert.Equal(new[] { "Rule of Law", "Transparency" }, bars.Select(b => ((TMP_Text)Get(b, "label")).text));
        Assert.Equal(new[] { "78.00", "67.00" }, bars.Select(b => ((TMP_Text)Get(b, "value")).text));
        // The foreground's anchorMax.x is the score over 100, so Rule of Law at 78 fills to 0.78.
        Assert.Equal(0.78f, ((RectTransform)Get(bars[0], "foreground")).anchorMax.x, 3);
    }

    [Fact]
    public void UnscoredAttributeIsSkippedAndUnscoredFactorShowsNoBars()
    {
        Enter("Country Room");
        // Innovation holds France's unscored "Start-ups" between Research and Patents: the bars
        // after it still show.
        Tap("Factor Pod 2");
        Assert.Equal(new[] { "Research", "Patents" }, Bars().Select(b => ((TMP_Text)Get(b, "label")).text));

        // The empty string leaves factor 3, Sustainability, unscored before its pod is opened.
        France.factors[3].score = "";
        Program.Run("press Back");
        Tap("Factor Pod 3");
        Assert.Equal("Sustainability", Text("Factor Title"));
        Assert.Empty(Bars());
        // Not Innovation's 64 left on the arc.
        Assert.Equal(0f, Find<Disc>("Arc").AngRadiansEnd);
        // The text shows 0.00 as well as the empty arc.
        Assert.Equal("0.00", Find<TextMesh>("Score").text);
    }

    [Fact]
    public void WallGraphDrawsAxesSeriesAndLabelsAndRevealsTheLine()
    {
        Enter("Country Room");
        // The France line's point count per frame over 11 s: it grows one point per second to all six,
        // holds them for a second and resetDelay (4 s), then starts again from two.
        var counts = new List<int>();
        List<DrawnShape> shapes = null, full = null;
        // 330 frames cover the 11 seconds, so 30 frames make one second in the run lengths below.
        for (int i = 0; i < 330; i++)
        {
            Frames(1);
            var last = shapes;
            shapes = Drawn("Population Graph");
            counts.Add(Lines(shapes)[0].Points.Length);
            // full takes the previous frame's shapes when the count drops from 6 to 2, which is
            // the last frame showing the whole line. ??= keeps that first capture.
            full ??= counts[^1] == 2 && counts[^2] == 6 ? last : null;
        }
        // This collapses the per-frame counts into runs of equal counts with their lengths in
        // frames.
        var runs = new List<(int count, int frames)>();
        foreach (var c in counts)
        {
            if (runs.Count > 0 && runs[^1].count == c)
            {
                runs[^1] = (c, runs[^1].frames + 1);
            }
            else
            {
                runs.Add((c, 1));
            }
        }
        // From the first run of six: about 150 frames (1 s plus 4 s at 30 frames a second) at 6,
        // then about one second each at 2 and at 3.
        int top = runs.FindIndex(r => r.count == 6);
        Assert.Equal(new[] { 6, 2, 3, 4 }, runs.Skip(top).Take(4).Select(r => r.count));
        Assert.InRange(runs[top].frames, 148, 152);
        Assert.InRange(runs[top + 1].frames, 26, 28);
        Assert.InRange(runs[top + 2].frames, 29, 31);

        // Axes 3 x 1.5 from the graph's corner (-7, 1.5, 6.9); the lines span the data's range.
        var axes = full.Where(s => s.Kind == "Polyline" && Math.Abs(s.Size - 0.06f) < 1e-5f).ToArray();
        Assert.Equal(2, axes.Length);
        // The x axis ends 3 units right of the corner, at (-4, 1.5), and the y axis ends 1.5 up,
        // at (-7, 3).
        Near(new Vector3(-4, 1.5f, 6.9f), axes[0].Points[0]);
        Near(new Vector3(-7, 3, 6.9f), axes[1].Points[0]);
        var lines = Lines(full);
        Assert.Equal(2, lines.Length);
        Near(new Vector3(-7, 1.5f, 6.9f), lines[0].Points[0]);
        Near(new Vector3(-4, 3, 6.9f), lines[1].Points[^1]);
        // Ticks: majorUnitThickness 0.2 divided by 10 once.
        var ticks = full.Where(s => s.Kind == "Polyline" && s.Points.Length == 2 && !axes.Contains(s) && !lines.Contains(s)).ToArray();
        Assert.NotEmpty(ticks);
        Assert.All(ticks, t => Assert.Equal(0.02f, t.Size, 5));

        var texts = full.Where(s => s.Text != null).Select(s => s.Text).ToArray();
        // Texts come in order: the axis titles, the chart title, then x labels every four years
        // from 2000 to 2020. The last four pair each line's value label with its series name.
        Assert.Equal(new[] { "Year", "Millions", "Title", "2000", "2004", "2008", "2012", "2016", "2020" }, texts.Take(9));
        Assert.Equal(new[] { "67", "France", "83", "Germany" }, texts.TakeLast(4));
        // Two discs are drawn, the same count as the series.
        Assert.Equal(2, full.Count(s => s.Kind == "Disc"));

        // Scaled 2x and offset (Population), a negative range (GDP), animated in normal mode (CO2) and
        // without axes (a new graph): the frame ends, each tip stays between its points, and the axes,
        // line and labels move together.
        var population = Find<GraphPlotter>("Population Graph");
        // Build.Set assigns fields by name. Population is doubled, offset and stops animating, so
        // its whole layout can be checked after the loop.
        Build.Set(population, "scaleX", 2f, "scaleY", 2f, "positionOffset", new Vector2(0.5f, 0.25f), "animate", false);
        Build.Set(Find<GraphPlotter>("GDP Graph"), "customXRange", -3f, "customYRange", -1.5f);
        Build.Set(Find<GraphPlotter>("CO2 Graph"), "drawNormalGraph", true);
        // This new plotter shares Population's data but has no axes, uses a custom range and
        // animates at one second per value.
        Build.Add<GraphPlotter>(Build.Obj("Bare Graph"), "graphData", population.graphData, "axisOn", false,
            "drawNormalGraph", false, "useCustomRange", true, "animate", true, "timePerValue", 1f);
        // The first frame after these edits runs on a task limited to five seconds, so a frame
        // stuck in a loop fails the test instead of hanging it.
        Assert.True(System.Threading.Tasks.Task.Run(() => Frames(1)).Wait(5000), "a frame hangs");
        for (int i = 0; i < 90; i++)
        {
            Frames(1);
            foreach (var line in Lines(Drawn("CO2 Graph")).Concat(Lines(Drawn("Bare Graph"))))
            {
                var xs = line.Points.Select(p => p.x).ToArray();
                // Each line's x values must stay in order, so the moving tip never passes the next
                // point, and their span stays below 21.
                Assert.True(xs.Zip(xs.Skip(1)).All(p => p.First <= p.Second) && xs[^1] - xs[0] < 21, string.Join(" ", xs));
            }
        }
        full = Drawn("Population Graph");
        axes = full.Where(s => s.Kind == "Polyline" && Math.Abs(s.Size - 0.06f) < 1e-5f).ToArray();
        // Worked example: scale 2 turns the 3 × 1.5 axes into 6 × 3, and the corner moves by twice
        // the offset, (1, 0.5), from (-7, 1.5) to (-6, 2). So the axes end at (0, 2) and (-6, 5).
        Near(new Vector3(0, 2, 6.9f), axes[0].Points[0]);
        Near(new Vector3(-6, 5, 6.9f), axes[1].Points[0]);
        Near(new Vector3(-6, 2, 6.9f), Lines(full)[0].Points[0]);
        Near(new Vector3(0, 5, 6.9f), Lines(full)[1].Points[^1]);
        Vector3 At(string text) => full.First(s => s.Text == text).Points[0];
        // The year labels sit 0.15 below the x axis at each end, and the 61 label sits 0.3 left of
        // the y axis at its base.
        Near(new Vector3(-6, 1.85f, 6.9f), At("2000"));
        Near(new Vector3(0, 1.85f, 6.9f), At("2020"));
        Near(new Vector3(-6.3f, 2, 6.9f), At("61"));
        Near(new Vector3(-2.76f, 0.91f, 6.9f), At("Year"));
        Near(new Vector3(-6.15f, 4.1f, 6.9f), At("Millions"));
    }

    [Fact]
    public void OnePointSeriesDrawsNoLineAndMissingDataLogsOnce()
    {
        Enter("Country Room");
        var plotter = Find<GraphPlotter>("GDP Graph");
        var data = plotter.graphData;
        // With Germany cut to one value there is nothing to join, so only France's line is drawn
        // and Germany's label is gone too.
        data.series[1].values = data.series[1].values.Take(1).ToArray();
        Frames(1);
        Assert.Single(Lines(Drawn("GDP Graph")));
        Assert.DoesNotContain("Germany", Drawn("GDP Graph").Select(s => s.Text));

        plotter.graphData = null;
        // Over 30 frames without data nothing is drawn, and the missing-data message is logged
        // once rather than on every frame.
        Frames(30);
        Assert.Empty(Drawn("GDP Graph"));
        Assert.Single(log, m => m == "No Graph Data assigned in Inspector for GDP Graph");

        plotter.graphData = data;
        // Putting the data back draws again on the next frame, still with the one-point series
        // left out.
        Frames(1);
        Assert.Single(Lines(Drawn("GDP Graph")));

        // A five-value series keeps its labels through the animation's cap.
        data.series[0].values = data.series[0].values.Take(5).ToArray();
        // 210 frames is seven seconds, and the France label must be there in every one of them.
        for (int i = 0; i < 210; i++)
        {
            Frames(1);
            Assert.Contains("France", Drawn("GDP Graph").Select(s => s.Text));
        }
    }

    [Fact]
    public void CountryDictionariesSurviveSerializationAsLists()
    {
        // Removing a key before serializing checks that the lists are rebuilt from the dictionary
        // as it stands now.
        France.indicators.Remove("EG.FEC.RNEW.ZS");
        France.factors[1].score = "99";

        // JsonUtility does not serialize dictionaries, so the key and value lists must be filled
        // by the time ToJson returns. They are read straight after the call.
        var json = JsonUtility.ToJson(France);

        Assert.Equal(new[] { "NY.GDP.MKTP.KD.ZG", "SL.UEM.TOTL.ZS", "SP.POP.TOTL", "EN.ATM.CO2E.PC" }, France.indicatorKeys);
        Assert.Equal(France.indicators.Values, France.indicatorValues);
        // FromJson rebuilds the dictionaries from the lists, keeping key order and detail values
        // such as -7.8 at index 5.
        var copy = JsonUtility.FromJson<Country>(json);
        Assert.Equal(France.indicatorKeys, copy.indicators.Keys.ToList());
        Assert.Equal(-7.8, copy.indicators["NY.GDP.MKTP.KD.ZG"].details[5].value);
        // Factors keyed 1 to 3 and attributes keyed 11 to 17 come back, with factor 1 keeping its
        // edited score.
        Assert.Equal(new[] { 1, 2, 3 }, copy.factors.Keys.ToArray());
        Assert.Equal("99", copy.factors[1].score);
        Assert.Equal(Enumerable.Range(11, 7).ToArray(), copy.attributes.Keys.ToArray());
        Assert.Equal("61.5", copy.attributes[15].score);
    }

    [Fact]
    public void IndicatorDetailsGiveGraphPointsYearsAndJson()
    {
        var gdp = France.indicators["NY.GDP.MKTP.KD.ZG"];

        // With no argument, x is the Unix time in seconds of 1 January of each year: 2015 for the
        // first value and 2021 for the seventh.
        var seconds = gdp.GetGraphData().series.Single();
        Assert.Equal("GDP Growth", seconds.seriesName);
        Assert.Equal((float)new DateTimeOffset(new DateTime(2015, 1, 1)).ToUnixTimeSeconds(), seconds.values[0].x);
        Assert.Equal((float)new DateTimeOffset(new DateTime(2021, 1, 1)).ToUnixTimeSeconds(), seconds.values[6].x);
        // Passing false gives plain years from 2015 to 2021 as x.
        var years = gdp.GetGraphData(false).series[0].values;
        Assert.Equal(Enumerable.Range(2015, 7).Select(y => (float)y), years.Select(v => v.x));
        Assert.Equal(-7.8f, years[5].y);

        // GetYear reads the year from the date string, and an empty or unset date throws.
        Assert.Equal(2019, new IndicatorDetail { date = "2019-06-30" }.GetYear());
        Assert.Throws<Exception>(() => new IndicatorDetail { date = "" }.GetYear());
        Assert.Throws<Exception>(() => new IndicatorDetail().GetYear());

        var details = gdp.details.Take(2).ToArray();
        // JsonHelper wraps the array under a data key, since JsonUtility cannot serialize a bare
        // array, and a round trip gives matching ToString output.
        var json = DataHandler.JsonHelper.ToJson(details);
        Assert.StartsWith("{\"data\":[{", json);
        Assert.Equal(details.Select(d => d.ToString()), DataHandler.JsonHelper.FromJson<IndicatorDetail>(json).Select(d => d.ToString()));
        var pretty = DataHandler.JsonHelper.ToJson(details, true);
        Assert.Equal(2, DataHandler.JsonHelper.FromJson<IndicatorDetail>(pretty).Length);
        // JSON without the data key gives null, not an empty array.
        Assert.Null(DataHandler.JsonHelper.FromJson<IndicatorDetail>("{\"rows\":[{\"period\":\"2015\"}]}"));
    }

    [Fact]
    public void DataPodCubeBobsAndTurns()
    {
        Enter("Country Room");
        var cube = Find<Transform>("Indicator Pod 2 Cube");
        var start = cube.rotation;
        float low = float.MaxValue, high = float.MinValue;
        // Over 150 frames the cube's height must reach both about 1.0 and about 1.4, a 0.4 bob,
        // while it turns about two axes.
        for (int i = 0; i < 150; i++)
        {
            Frames(1);
            low = Math.Min(low, cube.position.y);
            high = Math.Max(high, cube.position.y);
        }

        Assert.InRange(low, 0.99f, 1.01f);
        Assert.InRange(high, 1.39f, 1.41f);
        // Turned about both its up and its forward axis.
        Assert.True(Vector3.Distance(start * Vector3.forward, cube.rotation * Vector3.forward) > 0.3f, "the cube turns about up");
        Assert.True(Vector3.Distance(start * Vector3.up, cube.rotation * Vector3.up) > 0.3f, "the cube turns about forward");
    }
}
