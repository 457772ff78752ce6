using System;
using System.Collections.Generic;
using System.Linq;
using Calnoro.Graph;
using Calnoro.VME;
using Calnoro.VME.Media;
using Calnoro.VME.UI;
using ChartAndGraph;
using MivoRia.Country;
using MivoRia.Data;
using MivoRia.DataPod.Factor;
using MivoRia.DataPod.Indicator;
using MivoRia.Graph;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Attribute = MivoRia.DataPod.Factor.Attribute;

/// <summary>
/// "Country Room" (build index 3): the room that CountryDataManager fills from one Country, with the
/// indicator and factor pods and their canvases, PDF pods, videos, posters, photos and wall graphs.
/// The room is 16 x 14 around the origin; DEFAULT stands in the middle of the pods' arc.
/// </summary>
public static class CountryRoomScene
{
    /// <summary>
    /// Set in Register; the room opens on the first entry.
    /// </summary>
    public static Country[] Countries;
    static IndicatorGroup[] groups;
    static Factor[] factors;
    static GraphData[] wallGraphs;
    static ColorPalette palette;
    static GameObject buttonPrefab, attributePrefab;

    public static void Register()
    {
        var gdp = Ind("GDP Growth", "NY.GDP.MKTP.KD.ZG", "%", "annual growth of the gross domestic product", true, 2);
        // Auto-scale is off here: the view is a fixed 15 units, divided every 5 data units, so it
        // shows three divisions.
        var jobless = Ind("Unemployment", "SL.UEM.TOTL.ZS", "% of labour force", "people looking for work", false, 5,
            "yAxisAutoScale", false, "yAxisViewSize", 15f, "yAxisDivisionMethod", ChartDivisionInfo.DivisionMessure.DataUnits);
        // The divisor turns raw counts into the "Millions" unit: 67.4e6 is shown as 67.4.
        var people = Ind("Population", "SP.POP.TOTL", "Millions", "people living in the country", true, 1, "yAxisDivisor", 1e6f);
        var co2 = Ind("CO2 Emissions", "EN.ATM.CO2E.PC", "t per capita", "carbon dioxide emitted per person", true, 1);
        var green = Ind("Renewable Energy", "EG.FEC.RNEW.ZS", "% of energy use", "share of renewable energy (no data yet)", true, 5);
        // This order is also the order of each country's value arrays below, because MakeCountry
        // pairs indicators[i] with values[i].
        var indicators = new[] { gdp, jobless, people, co2, green };
        groups = new[]
        {
            Build.Asset<IndicatorGroup>("Economy", "indicators", new[] { gdp, jobless }),
            Build.Asset<IndicatorGroup>("People", "indicators", new[] { people }),
            // Opens on the empty indicator: the no-graph panel.
            Build.Asset<IndicatorGroup>("Environment", "indicators", new[] { green, co2 }),
        };

        // Ids run from 11 to 17 in list order. MakeCountry reads a country's attribute score at id
        // - 11, so each country's seven scores follow this list.
        var attributes = new[] { "Rule of Law", "Transparency", "Research", "Start-ups", "Patents", "Clean Energy", "Recycling" }
            .Select((name, i) => Build.Asset<Attribute>(name, "id", 11 + i)).ToArray();
        // The three ranges cover the seven attributes once each. Factor ids 1 to 3 index the
        // factor scores at id - 1. The factors must exist before any country is made, since
        // MakeCountry reads them.
        factors = new[]
        {
            Build.Asset<Factor>("Governance", "id", 1, "attributes", attributes[0..2]),
            Build.Asset<Factor>("Innovation", "id", 2, "attributes", attributes[2..5]),
            Build.Asset<Factor>("Sustainability", "id", 3, "attributes", attributes[5..7]),
        };

        // The seven values per indicator stand for 2015 to 2021. The empty array leaves Renewable
        // Energy with no data.
        Countries = new[]
        {
            MakeCountry("France", "fr", "Paris", "Western Europe", new Color(0, 0.14f, 0.58f), Color.white, new Color(0.93f, 0.16f, 0.22f),
                indicators, new[]
                {
                    new[] { 1.1, 1.1, 2.3, 1.9, 1.8, -7.8, 6.8 },
                    new[] { 10.4, 10.1, 9.4, 9.0, 8.4, 8.0, 7.9 },
                    new[] { 66.5e6, 66.7e6, 66.9e6, 67.2e6, 67.4e6, 67.6e6, 67.7e6 },
                    new[] { 4.6, 4.6, 4.6, 4.5, 4.3, 3.8, 4.2 },
                    new double[0],
                },
                new[] { "72.5", "64.0", "58.3" }, new[] { "78.0", "67.0", "70.2", "", "61.5", "55.0", "61.6" }),
            MakeCountry("Germany", "de", "Berlin", "Central Europe", Color.black, new Color(0.87f, 0, 0), new Color(1, 0.81f, 0),
                indicators, new[]
                {
                    new[] { 1.5, 2.2, 2.7, 1.0, 1.1, -3.7, 2.6 },
                    new[] { 4.6, 4.1, 3.8, 3.4, 3.1, 3.9, 3.6 },
                    new[] { 81.7e6, 82.3e6, 82.7e6, 82.9e6, 83.1e6, 83.2e6, 83.2e6 },
                    new[] { 8.9, 8.9, 8.7, 8.4, 7.9, 7.3, 7.7 },
                    new double[0],
                },
                new[] { "80.1", "75.4", "69.9" }, new[] { "85.0", "75.2", "79.9", "69.3", "77.0", "63.3", "76.5" }),
        };

        // The wall graphs: six points 2000..2020, so the animation (five steps) reaches the last one.
        wallGraphs = new[]
        {
            Build.Asset<GraphData>("Population Graph Data", "series", new[]
            {
                Series("France", 60.9f, 62.7f, 64.4f, 65.7f, 66.7f, 67.4f), Series("Germany", 82.2f, 82.5f, 82.1f, 80.4f, 82.3f, 83.2f),
            }),
            Build.Asset<GraphData>("GDP Graph Data", "series", new[]
            {
                Series("France", 22.4f, 34.2f, 45.4f, 40.9f, 37.0f, 39.0f), Series("Germany", 23.6f, 34.0f, 45.6f, 44.0f, 42.1f, 46.2f),
            }),
            Build.Asset<GraphData>("CO2 Graph Data", "series", new[]
            {
                Series("France", 1.2f, -0.5f, -2.1f, -3.4f, -1.0f, -9.0f), Series("Germany", 0.8f, -1.5f, 1.9f, -2.8f, -0.9f, -8.7f),
            }),
        };
        // Two colours, as many as the series in each wall graph.
        palette = Build.Asset<ColorPalette>("Wall Graph Colours", "colors", new[] { new Color(0, 0.45f, 0.7f), new Color(0.85f, 0.4f, 0) });

        buttonPrefab = Host.BuildPrefab(() =>
        {
            var go = Build.Obj("Indicator Button");
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            Build.Add<IndicatorButton>(go, "button", go.AddComponent<Button>(), "text", Text(go.transform, "Label"));
            return go;
        });
        attributePrefab = Host.BuildPrefab(() =>
        {
            var go = Build.Obj("Factor Attribute");
            go.AddComponent<RectTransform>();
            var bar = Build.Obj("Bar", go.transform).AddComponent<RectTransform>();
            Build.Add<FactorAttribute>(go, "foreground", bar, "label", Text(go.transform, "Name"), "value", Text(go.transform, "Value"));
            return go;
        });

        Host.RegisterScene("Country Room", 3, BuildRoom);
    }

    static void BuildRoom()
    {
        // First object of the room: its Start sets the video files before the VideoHandlers' Start reads them.
        var cdm = Build.Add<CountryDataManager>(Build.Obj("Country Data Manager"), "currentCountry", Countries[0]);
        // Field names and values for CountryDataManager. Set collects them as alternating pairs,
        // and they are applied all at once at the end.
        var fields = new List<object>();
        Build.Add<UIManager>(Build.Obj("UI Manager"), "uiSceneAssetReference", Build.Ref("UI"));
        // The floor is 0.1 thick and centred at -0.05, so its top is at y = 0.
        Build.Box("Floor", null, new Vector3(0, -0.05f, 0), new Vector3(16, 0.1f, 14));
        Build.Player(new Vector3(0, 0, -1));
        // DEFAULT sits where the player starts, and the pod arc and the carpet are centred on it.
        Build.Marker("DEFAULT", new Vector3(0, 0, -1), 0);
        Build.Marker("reception", new Vector3(0, 0, -6), 0);

        // Country colours: the walls (children of a tagged parent), trim, carpet and an unlit banner.
        var walls = Build.Obj("Walls");
        walls.tag = "CountryColor1";
        // The walls are 0.1 thick on z = ±7 and x = ±8, so their inner faces lie at ±6.95 and
        // ±7.95. Fixtures placed at 6.9 and 7.9 stand just in front of them.
        Quad("Wall North", walls.transform, new Vector3(0, 2, 7), new Vector3(16, 4, 0.1f), 0);
        Quad("Wall South", walls.transform, new Vector3(0, 2, -7), new Vector3(16, 4, 0.1f), 0);
        Quad("Wall West", walls.transform, new Vector3(-8, 2, 0), new Vector3(14, 4, 0.1f), 90);
        Quad("Wall East", walls.transform, new Vector3(8, 2, 0), new Vector3(14, 4, 0.1f), 90);
        Quad("Ceiling Trim", null, new Vector3(0, 3.9f, 6.9f), new Vector3(16, 0.2f, 0.1f), 0).tag = "CountryColor2";
        // The carpet is 0.01 up so it lies over the floor's top at y = 0.
        Quad("Carpet", null, new Vector3(0, 0.01f, -1), new Vector3(6, 0.01f, 6), 0).tag = "CountryColor3";
        Quad("Flag Banner", null, new Vector3(0, 3.2f, -6.9f), new Vector3(3, 0.8f, 0.02f), 0, "Unlit/Texture").tag = "CountryColor3";

        // West wall: the intro panel, the country's name twice (one upper case) and six photos.
        Set("countryName", Build.Obj("Country Name", null, new Vector3(-7.9f, 2.8f, 0), 90).AddComponent<TextMeshProUGUI>());
        Set("intro", Build.Obj("Intro", null, new Vector3(-7.9f, 2.1f, 0), 90).AddComponent<TextMeshProUGUI>());
        Set("capital", Build.Obj("Capital", null, new Vector3(-7.9f, 1.4f, -0.8f), 90).AddComponent<TextMesh>());
        Set("region", Build.Obj("Region", null, new Vector3(-7.9f, 1.4f, 0.8f), 90).AddComponent<TextMesh>());
        var sign = Build.Obj("Country Sign", null, new Vector3(-7.9f, 3.5f, 0), 90);
        var welcome = Build.Obj("Welcome Name", null, new Vector3(0, 2.6f, -6.9f));
        sign.AddComponent<TextMesh>();
        welcome.AddComponent<TextMesh>();
        Build.Add<CountryNameListener>(sign, "uppercase", true);
        welcome.AddComponent<CountryNameListener>();
        for (int i = 1; i <= 6; i++)
        {
            // Two rows of three photos, at z = -5, -3.5, -2 and at z = 2, 3.5, 5. This leaves the
            // middle free for the texts around z = 0.
            float z = i <= 3 ? -6.5f + 1.5f * i : 0.5f + 1.5f * (i - 3);
            Quad("Photo " + i, null, new Vector3(-7.9f, 1.6f, z), new Vector3(1.2f, 0.8f, 0.02f), 90).tag = "CountryImage" + i;
        }

        // North wall: the three graphs (the third one signed).
        string[] graphNames = { "Population Graph", "GDP Graph", "CO2 Graph" };
        string[] units = { "Millions", "k$ per person", "% change" };
        for (int i = 0; i < 3; i++)
        {
            // The graphs sit at x = -7, -2 and 3. The CO2 graph has negative values, so it draws
            // negative Y, sits 0.7 higher and uses a major Y step of 2 instead of 5.
            Set("graph" + (i + 1), Build.Add<GraphPlotter>(Build.Obj(graphNames[i], null, new Vector3(-7 + 5 * i, i == 2 ? 2.2f : 1.5f, 6.9f)),
                "graphData", wallGraphs[i], "drawNormalGraph", false, "useCustomRange", true, "customXRange", 3f, "customYRange", 1.5f,
                "useNegativeY", i == 2, "xAxisName", "Year", "yAxisName", units[i], "titleFontSize", 2f, "axisFontSize", 1f,
                "enableMajorGridUnitX", true, "enableMajorGridUnitY", true, "drawXUnitValues", true, "drawYUnitValues", true,
                "majorPosX", 4f, "majorPosY", i == 2 ? 2f : 5f, "xUnitValueFontOffset", -0.15f, "yUnitValueFontOffset", -0.3f,
                "lineColour", palette, "animate", true, "timePerValue", 1f, "resetDelay", 4f));
        }

        // East wall: six video screens, exhibits with a zoom point 1.3 in front at eye height.
        for (int i = 0; i < 6; i++)
        {
            // The names run 1a, 1b, 2a, 2b, 3a, 3b, so the fields are video1a to video3b.
            var n = (i / 2 + 1) + (i % 2 == 0 ? "a" : "b");
            // Screens run along z = -5 to 5 in steps of 2, on layer 9 like the data pods.
            var screen = Build.Box("Video " + n, null, new Vector3(7.9f, 1.5f, -5 + 2 * i), new Vector3(1.6f, 0.9f, 0.05f), 9, -90);
            Build.Add<Zoom>(screen, "zoomOffset", new Vector3(0, 0.8f, -0.25f));
            Set("video" + n, Build.Add<VideoHandler>(screen, "screens", new[] { screen }));
        }

        // South wall: nine wall posters, the US-news and recipe posters above.
        for (int i = 1; i <= 9; i++)
        {
            // The posters run from x = -6 to 6 in steps of 1.5.
            Set("poster" + i, Poster("Wall Poster " + i, new Vector3(-7.5f + 1.5f * i, 1.6f, -6.9f), 0, new Vector3(1.2f, 1.6f, 0.02f)));
        }
        Set("usNewsPoster1", Poster("US News Poster", new Vector3(-4, 3.1f, -6.9f), 0, new Vector3(1.6f, 1, 0.02f)));
        Set("recipePoster1", Poster("Recipe Poster", new Vector3(4, 3.1f, -6.9f), 0, new Vector3(1.6f, 1, 0.02f)));

        // A shelf of PDF pods behind the data pods (high enough to tap over them), each between its covers.
        string[] books = { "OpCo PDF 1", "OpCo PDF 2", "OpCo PDF 3", "Recipe PDF" };
        for (int i = 0; i < 4; i++)
        {
            // The first three books fill opCoPdf1 to opCoPdf3 and the last fills recipePdf,
            // matching the order of books.
            string field = i < 3 ? "opCoPdf" + (i + 1) : "recipePdf";
            // The pods sit at x = -3, -1, 1 and 3.
            var x = -3 + 2 * i;
            Set(field, Build.Add<PdfPod>(Build.Box(books[i], null, new Vector3(x, 1.8f, 4.5f), new Vector3(0.4f, 0.4f, 0.4f), 9, 180)));
            foreach (var side in new[] { "Left", "Right" })
            {
                // Each cover is 0.4 to one side and 0.1 further back. Its field is named like
                // opCoPdf1CoverLeft.
                var at = new Vector3(side == "Left" ? x - 0.4f : x + 0.4f, 1.8f, 4.6f);
                Set(field + "Cover" + side, Poster($"{books[i]} Cover {side}", at, 180, new Vector3(0.35f, 0.5f, 0.02f)));
            }
        }

        // Data pods on an arc of radius 2.5 around DEFAULT, facing it: indicators left, factors right.
        var internals = typeof(CountryDataManager).Assembly;
        for (int i = 0; i < 6; i++)
        {
            bool indicator = i < 3;
            // Indicator pods sit at -36, -22 and -8 degrees, factor pods at 8, 22 and 36. The
            // extra 2 keeps the two sides symmetric about 0.
            float angle = -36 + 14 * i + (indicator ? 0 : 2);
            // The arc has radius 2.5 around (0, -1). Each pod is turned by angle + 180 to face
            // back toward the centre, and the pods land between z ≈ 1.02 (at ±36) and 1.48 (at
            // ±8).
            var pod = Build.Obj((indicator ? "Indicator Pod " : "Factor Pod ") + (i % 3 + 1), null,
                new Vector3(2.5f * MathF.Sin(angle * Mathf.Deg2Rad), 1, -1 + 2.5f * MathF.Cos(angle * Mathf.Deg2Rad)), angle + 180);
            pod.layer = 9;
            // This 0.5 box is what a tap hits, since the cube below is a Quad with nothing to hit.
            pod.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            var cube = Quad(pod.name + " Cube", pod.transform, Vector3.zero, new Vector3(0.35f, 0.35f, 0.35f), 45);
            cube.tag = "CountryColor2";
            var label = Build.Obj(pod.name + " Label", pod.transform, new Vector3(0, -0.4f, 0)).AddComponent<TextMesh>();
            Build.Add<Zoom>(pod, "zoomOffset", new Vector3(0, 1, -0.4f));
            // The type is resolved by full name in the assembly of CountryDataManager rather than
            // by a type reference.
            var type = internals.GetType(indicator ? "MivoRia.DataPod.Indicator.IndicatorDataPod" : "MivoRia.DataPod.Factor.FactorDataPod");
            // Pods 1 to 3 get groups[0..2] and pods 4 to 6 get factors[0..2].
            Build.Set(pod.AddComponent(type), "dataCube", cube, "label", label,
                indicator ? "indicatorGroup" : "factor", indicator ? groups[i] : factors[i - 3]);
        }
        Build.Add<FactorDataPodsManager>(Build.Obj("Factor Data Pods Manager"));

        // The indicator canvas above the left pods: buttons, chart with axes, and the no-graph panel.
        var canvas = Build.Obj("Indicator Canvas", null, new Vector3(-2.5f, 2.7f, 3.5f), 180);
        var graph = Build.Obj("Graph Container", canvas.transform);
        var noGraph = Build.Obj("No Graph", canvas.transform);
        Text(noGraph.transform, "No Graph Text").text = "No data available";
        var chart = Build.Add<GraphChartBase>(Build.Obj("Indicator Chart", graph.transform));
        Build.Add<IndicatorDataCanvas>(canvas, "indicatorGroupTitle", Text(canvas.transform, "Indicator Group Title"),
            "indicatorDescription", Text(canvas.transform, "Indicator Description"), "yAxisLabel", Text(graph.transform, "Y Axis Label"),
            "xAxisLabel", Text(graph.transform, "X Axis Label"), "graphContainer", graph, "graphCanvasGroup", graph.AddComponent<CanvasGroup>(),
            "nographContainer", noGraph, "indicatorButtonPrefab", buttonPrefab,
            "indicatorButtonsContainer", Build.Obj("Indicator Buttons", canvas.transform), "graph", chart,
            "verticalAxis", chart.gameObject.AddComponent<VerticalAxis>(), "horizontalAxis", chart.gameObject.AddComponent<HorizontalAxis>());

        // The factor canvas above the right pods: title, score arc and the attribute bars.
        canvas = Build.Obj("Factor Canvas", null, new Vector3(2.5f, 2.7f, 3.5f), 180);
        var arc = Build.Obj("Score Arc", canvas.transform);
        Build.Add<FactorDataCanvas>(canvas, "factorTitle", Text(canvas.transform, "Factor Title"),
            "score", Build.Add<GraphArc>(arc, "foregroundDisc", Build.Obj("Arc", arc.transform).AddComponent<Shapes.Disc>(),
                "value", Build.Obj("Score", arc.transform).AddComponent<TextMesh>()),
            "attributePrefab", attributePrefab, "attributeContainer", Build.Obj("Attributes", canvas.transform));

        // Every Set call must come before this line; a later one would not reach the manager.
        Build.Set(cdm, fields.ToArray());

        // Appends a field name and then its value, so the list stays in name, value order.
        void Set(string field, object value)
        {
            fields.Add(field);
            fields.Add(value);
        }
    }

    static PosterHandler Poster(string name, Vector3 position, float yaw, Vector3 size)
    {
        // Each poster gets a default material of its own.
        return Build.Add<PosterHandler>(Quad(name, null, position, size, yaw), "defaultMaterial", Build.Mat());
    }

    /// <summary>A visible surface with nothing to hit: a tap passes through it.</summary>
    static GameObject Quad(string name, Transform parent, Vector3 position, Vector3 size, float yaw, string shader = "Standard")
    {
        var go = Build.Obj(name, parent, position, yaw);
        go.transform.localScale = size;
        // Only a filter and a renderer are added, with no collider, which is why taps pass
        // through.
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = Build.Mat(shader);
        return go;
    }

    static TMP_Text Text(Transform parent, string name)
    {
        return Build.Obj(name, parent).AddComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// more holds further field name and value pairs, applied after the fields set here.
    /// </summary>
    static Indicator Ind(string name, string apiName, string unit, string description, bool magic, float step, params object[] more)
    {
        var indicator = Build.Asset<Indicator>(name, "indicatorName", name, "apiName", apiName, "unit", unit,
            "description", description, "yAxisMagicScale", magic, "yAxisUnitsPerDivision", step);
        return Build.Set(indicator, more);
    }

    static GraphSeries Series(string name, params float[] values)
    {
        // X is the year, 4 apart from 2000, so six values give 2000, 2004, ..., 2020.
        return new GraphSeries { seriesName = name, values = values.Select((y, i) => new Vector2(2000 + 4 * i, y)).ToArray() };
    }

    /// <summary>
    /// A Country asset as the editor holds it: the dictionaries' key and value lists, read back on
    /// load; its six photos are Addressables textures under "code-photo-N".
    /// </summary>
    static Country MakeCountry(string name, string code, string capital, string region, Color c1, Color c2, Color c3,
        Indicator[] indicators, double[][] values, string[] factorScores, string[] attributeScores)
    {
        var country = Build.Asset<Country>(name, "code", code, "countryName", name, "capital", capital, "region", region,
            "countryColor1", c1, "countryColor2", c2, "countryColor3", c3, "intro", $"{name} in figures, films and books.");
        for (int i = 1; i <= 6; i++)
        {
            // The keys run, for example, from "fr-photo-1" to "fr-photo-6".
            var key = $"{code}-photo-{i}";
            // A 12 x 8 texture is placed in the catalog under the key, so the reference below
            // finds it.
            Addressables.Catalog[key] = new Texture2D(12, 8) { name = key };
            Build.Set(country, $"texture{i}AssetRef", new AssetReferenceTexture2D(key));
        }
        for (int i = 0; i < indicators.Length; i++)
        {
            // Keys and values are added in step: indicatorKeys[i] belongs to indicatorValues[i].
            country.indicatorKeys.Add(indicators[i].apiName);
            // values[i] must belong to indicators[i]. Year index 0 is 2015, so seven values cover
            // 2015 to 2021 and an empty array gives no details.
            country.indicatorValues.Add(new IndicatorInstance
            {
                indicator = indicators[i],
                details = values[i].Select((v, year) => new IndicatorDetail
                {
                    date = $"{2015 + year}-01-01", period = (2015 + year).ToString(), value = v,
                }).ToList(),
            });
        }
        // This reads the static factors, so Register sets them before making any country.
        foreach (var factor in factors)
        {
            country.factorKeys.Add(factor.id);
            // The score is taken at id - 1. The rank is id x 3 as text, so "3", "6" and "9".
            country.factorValues.Add(new FactorInstance { factor = factor, score = factorScores[factor.id - 1], rank = (factor.id * 3).ToString() });
            foreach (var attribute in factor.attributes)
            {
                country.attributeKeys.Add(attribute.id);
                // The score is taken at id - 11, so id 11 takes attributeScores[0]. The rank is
                // left empty.
                country.attributeValues.Add(new AttributeInstance { attribute = attribute, score = attributeScores[attribute.id - 11], rank = "" });
            }
        }
        // Rebuilds the dictionaries from the key and value lists, as loading the asset would.
        country.OnAfterDeserialize();
        return country;
    }
}
