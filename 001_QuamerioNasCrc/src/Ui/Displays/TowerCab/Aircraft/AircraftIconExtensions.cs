/*
 * Supplies a fixed polygon outline for each AircraftIcon value. Nine static lists of GeoPoint
 * vertices are built once, when the class is first used, and the GetPoints extension picks one of
 * them by switching on the enum. Nothing is computed per call, and every caller for a given icon
 * gets the same list instance. Each outline is a closed ring of small values centred near zero,
 * and the last vertex is not a repeat of the first. All but the helicopter list start at the
 * vertex with the largest first coordinate. Each is mirrored, exactly or within a small offset,
 * across the line where the second coordinate is zero.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

/// <summary>
/// A static class of extension methods on AircraftIcon, holding only read-only shape data. "static
/// readonly" fixes which List each field refers to, but not the list's contents. So the vertex data
/// stays as written only as long as no code adds, removes or replaces entries through a list that
/// GetPoints has returned.
/// </summary>
public static class AircraftIconExtensions
{
    /// <summary>
    /// The GeneralAviation outline has 28 vertices and is an exact mirror. Every vertex with a
    /// positive second coordinate has a partner with the same first coordinate and the sign
    /// flipped, e.g. (3.1488E-05, 8.9856E-05) and (3.1488E-05, -8.9856E-05). Its first coordinate
    /// runs from 6.912E-05 down to -6.7584E-05, a span of 0.000136704. That is the smallest span of
    /// any list here.
    /// </summary>
    private static readonly List<GeoPoint> mGaPoints =
    [
        new GeoPoint(6.912E-05, 0.0),
        new GeoPoint(6.144E-05, 3.072E-06),
        new GeoPoint(5.7984E-05, 8.064E-06),
        new GeoPoint(5.4528E-05, 9.216E-06),
        new GeoPoint(4.1088E-05, 1.0752E-05),
        new GeoPoint(3.456E-05, 1.0752E-05),
        new GeoPoint(3.4944E-05, 4.1088E-05),
        new GeoPoint(3.1488E-05, 8.9856E-05),
        new GeoPoint(8.448E-06, 9.024E-05),
        new GeoPoint(1.536E-06, 4.2624E-05),
        new GeoPoint(2.304E-06, 1.0368E-05),
        new GeoPoint(-4.224E-05, 5.76E-06),
        new GeoPoint(-4.7232E-05, 2.88E-05),
        new GeoPoint(-6.2976E-05, 2.9568E-05),
        new GeoPoint(-6.7584E-05, 0.0),
        new GeoPoint(-6.2976E-05, -2.9568E-05),
        new GeoPoint(-4.7232E-05, -2.88E-05),
        new GeoPoint(-4.224E-05, -5.76E-06),
        new GeoPoint(2.304E-06, -1.0368E-05),
        new GeoPoint(1.536E-06, -4.2624E-05),
        new GeoPoint(8.448E-06, -9.024E-05),
        new GeoPoint(3.1488E-05, -8.9856E-05),
        new GeoPoint(3.4944E-05, -4.1088E-05),
        new GeoPoint(3.456E-05, -1.0752E-05),
        new GeoPoint(4.1088E-05, -1.0752E-05),
        new GeoPoint(5.4528E-05, -9.216E-06),
        new GeoPoint(5.7984E-05, -8.064E-06),
        new GeoPoint(6.144E-05, -3.072E-06)
    ];
    /// <summary>
    /// The mAirlinerPoints outline has 48 vertices and is an exact mirror, reaching ±0.0001848 on
    /// the second coordinate. It is also what GetPoints returns for any icon value its switch does
    /// not name, so it has the widest set of callers. Two consecutive vertices on each side have a
    /// first coordinate of exactly 0.0, at second 6.96E-05 and 2E-05, which gives an edge lying
    /// along the zero line of the first coordinate.
    /// </summary>
    private static readonly List<GeoPoint> mAirlinerPoints =
    [
        new GeoPoint(0.0001936, 0.0),
        new GeoPoint(0.0001896, 8E-06),
        new GeoPoint(0.0001792, 1.2E-05),
        new GeoPoint(0.0001632, 1.68E-05),
        new GeoPoint(0.0001408, 1.92E-05),
        new GeoPoint(6.4E-05, 2.16E-05),
        new GeoPoint(4.8E-05, 5.36E-05),
        new GeoPoint(7.04E-05, 5.28E-05),
        new GeoPoint(7.76E-05, 5.68E-05),
        new GeoPoint(7.84E-05, 6.96E-05),
        new GeoPoint(7.04E-05, 7.92E-05),
        new GeoPoint(3.44E-05, 7.92E-05),
        new GeoPoint(-1.92E-05, 0.00018),
        new GeoPoint(-2.56E-05, 0.0001848),
        new GeoPoint(-3.52E-05, 0.0001808),
        new GeoPoint(0.0, 6.96E-05),
        new GeoPoint(0.0, 2E-05),
        new GeoPoint(-7.76E-05, 2E-05),
        new GeoPoint(-0.000112, 1.76E-05),
        new GeoPoint(-0.0001376, 1.2E-05),
        new GeoPoint(-0.0001688, 6.4E-05),
        new GeoPoint(-0.0001832, 6.56E-05),
        new GeoPoint(-0.0001696, 9.6E-06),
        new GeoPoint(-0.0001824, 7.2E-06),
        new GeoPoint(-0.0001904, 0.0),
        new GeoPoint(-0.0001824, -7.2E-06),
        new GeoPoint(-0.0001696, -9.6E-06),
        new GeoPoint(-0.0001832, -6.56E-05),
        new GeoPoint(-0.0001688, -6.4E-05),
        new GeoPoint(-0.0001376, -1.2E-05),
        new GeoPoint(-0.000112, -1.76E-05),
        new GeoPoint(-7.76E-05, -2E-05),
        new GeoPoint(0.0, -2E-05),
        new GeoPoint(0.0, -6.96E-05),
        new GeoPoint(-3.52E-05, -0.0001808),
        new GeoPoint(-2.56E-05, -0.0001848),
        new GeoPoint(-1.92E-05, -0.00018),
        new GeoPoint(3.44E-05, -7.92E-05),
        new GeoPoint(7.04E-05, -7.92E-05),
        new GeoPoint(7.84E-05, -6.96E-05),
        new GeoPoint(7.76E-05, -5.68E-05),
        new GeoPoint(7.04E-05, -5.28E-05),
        new GeoPoint(4.8E-05, -5.36E-05),
        new GeoPoint(6.4E-05, -2.16E-05),
        new GeoPoint(0.0001408, -1.92E-05),
        new GeoPoint(0.0001632, -1.68E-05),
        new GeoPoint(0.0001792, -1.2E-05),
        new GeoPoint(0.0001896, -8E-06)
    ];
    /// <summary>
    /// The LightTwin outline has 60 vertices and is only nearly mirrored. The starting vertex sits
    /// at second coordinate -4.8E-07 rather than 0, and partner vertices differ slightly, e.g.
    /// 4.32E-06 against -5.28E-06, or 0.00011328 against -0.00011424. Building one half and
    /// reflecting it would therefore not reproduce this list. Its widest points lie at positive
    /// first coordinates, 3.456E-05 and 2.16E-05.
    /// </summary>
    private static readonly List<GeoPoint> mLightTwinPoints =
    [
        new GeoPoint(9.552E-05, -4.8E-07),
        new GeoPoint(9.264E-05, 4.32E-06),
        new GeoPoint(8.592E-05, 6.72E-06),
        new GeoPoint(7.584E-05, 8.64E-06),
        new GeoPoint(6.24E-05, 1.008E-05),
        new GeoPoint(4.224E-05, 1.104E-05),
        new GeoPoint(4.128E-05, 4.272E-05),
        new GeoPoint(6E-05, 4.224E-05),
        new GeoPoint(6E-05, 3.888E-05),
        new GeoPoint(6.864E-05, 3.888E-05),
        new GeoPoint(6.912E-05, 4.416E-05),
        new GeoPoint(7.728E-05, 4.608E-05),
        new GeoPoint(7.968E-05, 4.8E-05),
        new GeoPoint(7.776E-05, 4.992E-05),
        new GeoPoint(6.912E-05, 5.232E-05),
        new GeoPoint(6.912E-05, 5.616E-05),
        new GeoPoint(6.048E-05, 5.712E-05),
        new GeoPoint(6.048E-05, 5.376E-05),
        new GeoPoint(4.368E-05, 5.376E-05),
        new GeoPoint(3.84E-05, 6.288E-05),
        new GeoPoint(3.456E-05, 0.0001128),
        new GeoPoint(2.16E-05, 0.00011328),
        new GeoPoint(1.056E-05, 4.272E-05),
        new GeoPoint(1.056E-05, 1.344E-05),
        new GeoPoint(6.72E-06, 1.104E-05),
        new GeoPoint(-6.576E-05, 2.88E-06),
        new GeoPoint(-7.968E-05, 3.792E-05),
        new GeoPoint(-9.024E-05, 3.84E-05),
        new GeoPoint(-8.784E-05, 2.4E-06),
        new GeoPoint(-9.312E-05, 1.92E-06),
        new GeoPoint(-9.456E-05, 0.0),
        new GeoPoint(-9.312E-05, -2.88E-06),
        new GeoPoint(-8.784E-05, -3.36E-06),
        new GeoPoint(-9.024E-05, -3.936E-05),
        new GeoPoint(-7.968E-05, -3.888E-05),
        new GeoPoint(-6.576E-05, -3.84E-06),
        new GeoPoint(6.72E-06, -1.2E-05),
        new GeoPoint(1.056E-05, -1.44E-05),
        new GeoPoint(1.056E-05, -4.368E-05),
        new GeoPoint(2.16E-05, -0.00011424),
        new GeoPoint(3.456E-05, -0.00011376),
        new GeoPoint(3.84E-05, -6.384E-05),
        new GeoPoint(4.368E-05, -5.472E-05),
        new GeoPoint(6.048E-05, -5.472E-05),
        new GeoPoint(6.048E-05, -5.808E-05),
        new GeoPoint(6.912E-05, -5.712E-05),
        new GeoPoint(6.912E-05, -5.328E-05),
        new GeoPoint(7.776E-05, -5.088E-05),
        new GeoPoint(7.968E-05, -4.896E-05),
        new GeoPoint(7.728E-05, -4.704E-05),
        new GeoPoint(6.912E-05, -4.512E-05),
        new GeoPoint(6.864E-05, -3.984E-05),
        new GeoPoint(6E-05, -3.984E-05),
        new GeoPoint(6E-05, -4.32E-05),
        new GeoPoint(4.128E-05, -4.368E-05),
        new GeoPoint(4.224E-05, -1.2E-05),
        new GeoPoint(6.24E-05, -1.104E-05),
        new GeoPoint(7.584E-05, -9.6E-06),
        new GeoPoint(8.592E-05, -7.68E-06),
        new GeoPoint(9.264E-05, -5.28E-06)
    ];
    /// <summary>
    /// The LargeTwin outline has 50 vertices and is nearly mirrored around a small negative offset.
    /// It starts at (0.00014592, -6.4E-07), and its extreme at the negative end, (-0.00013056,
    /// 1.92E-06), is also off the zero line. The widest pair reaches 0.00015232 on one side and
    /// -0.0001536 on the other, at first coordinates 1.216E-05 and 2.304E-05.
    /// </summary>
    private static readonly List<GeoPoint> mLargeTwinPoints =
    [
        new GeoPoint(0.00014592, -6.4E-07),
        new GeoPoint(0.00013952, 6.4E-06),
        new GeoPoint(0.0001248, 1.472E-05),
        new GeoPoint(0.00010752, 1.536E-05),
        new GeoPoint(3.328E-05, 1.536E-05),
        new GeoPoint(3.072E-05, 4.288E-05),
        new GeoPoint(5.12E-05, 4.224E-05),
        new GeoPoint(6.272E-05, 4.48E-05),
        new GeoPoint(6.272E-05, 4.928E-05),
        new GeoPoint(5.12E-05, 5.312E-05),
        new GeoPoint(3.072E-05, 5.312E-05),
        new GeoPoint(2.304E-05, 0.00014912),
        new GeoPoint(1.216E-05, 0.00015232),
        new GeoPoint(7.68E-06, 5.312E-05),
        new GeoPoint(-1.024E-05, 5.056E-05),
        new GeoPoint(-1.6E-05, 4.8E-05),
        new GeoPoint(-9.6E-06, 4.352E-05),
        new GeoPoint(5.12E-06, 4.16E-05),
        new GeoPoint(4.48E-06, 1.472E-05),
        new GeoPoint(-5.248E-05, 1.408E-05),
        new GeoPoint(-0.00010304, 7.68E-06),
        new GeoPoint(-0.0001088, 4.8E-05),
        new GeoPoint(-0.00011072, 5.056E-05),
        new GeoPoint(-0.00012288, 5.056E-05),
        new GeoPoint(-0.00012224, 4.48E-06),
        new GeoPoint(-0.00013056, 1.92E-06),
        new GeoPoint(-0.00012224, -5.76E-06),
        new GeoPoint(-0.00012288, -5.184E-05),
        new GeoPoint(-0.00011072, -5.184E-05),
        new GeoPoint(-0.0001088, -4.928E-05),
        new GeoPoint(-0.00010304, -8.96E-06),
        new GeoPoint(-5.248E-05, -1.536E-05),
        new GeoPoint(4.48E-06, -1.6E-05),
        new GeoPoint(5.12E-06, -4.288E-05),
        new GeoPoint(-9.6E-06, -4.48E-05),
        new GeoPoint(-1.6E-05, -4.928E-05),
        new GeoPoint(-1.024E-05, -5.184E-05),
        new GeoPoint(7.68E-06, -5.44E-05),
        new GeoPoint(1.216E-05, -0.0001536),
        new GeoPoint(2.304E-05, -0.0001504),
        new GeoPoint(3.072E-05, -5.44E-05),
        new GeoPoint(5.12E-05, -5.44E-05),
        new GeoPoint(6.272E-05, -5.056E-05),
        new GeoPoint(6.272E-05, -4.608E-05),
        new GeoPoint(5.12E-05, -4.352E-05),
        new GeoPoint(3.072E-05, -4.416E-05),
        new GeoPoint(3.328E-05, -1.664E-05),
        new GeoPoint(0.00010752, -1.664E-05),
        new GeoPoint(0.0001248, -1.6E-05),
        new GeoPoint(0.00013952, -7.68E-06)
    ];
    /// <summary>
    /// The TailJets outline has 42 vertices and spans 0.00015232 to -0.0001504 on the first
    /// coordinate. Its widest vertices, 0.00011264 and -0.00011392 on the second coordinate, sit at
    /// a negative first coordinate of -2.56E-05. This differs from the LargeTwin and LightTwin
    /// lists, whose widest vertices lie at positive first coordinates. Partner values are again
    /// close but unequal, e.g. 4.352E-05 against -4.48E-05.
    /// </summary>
    private static readonly List<GeoPoint> mTailJetPoints =
    [
        new GeoPoint(0.00015232, -6.4E-07),
        new GeoPoint(0.0001376, 8.96E-06),
        new GeoPoint(0.00012224, 1.28E-05),
        new GeoPoint(3.584E-05, 1.344E-05),
        new GeoPoint(-1.28E-05, 0.00011264),
        new GeoPoint(-2.56E-05, 0.00011264),
        new GeoPoint(-1.28E-05, 4.352E-05),
        new GeoPoint(-1.216E-05, 1.28E-05),
        new GeoPoint(-4.48E-05, 1.28E-05),
        new GeoPoint(-4.416E-05, 2.88E-05),
        new GeoPoint(-5.888E-05, 3.136E-05),
        new GeoPoint(-6.912E-05, 3.264E-05),
        new GeoPoint(-8.192E-05, 3.008E-05),
        new GeoPoint(-9.408E-05, 2.752E-05),
        new GeoPoint(-9.408E-05, 1.024E-05),
        new GeoPoint(-0.00012096, 4.48E-06),
        new GeoPoint(-0.00013568, 3.904E-05),
        new GeoPoint(-0.00013824, 4.224E-05),
        new GeoPoint(-0.00014976, 4.224E-05),
        new GeoPoint(-0.00014208, 3.2E-06),
        new GeoPoint(-0.00014656, 1.92E-06),
        new GeoPoint(-0.0001504, 0.0),
        new GeoPoint(-0.00014656, -3.2E-06),
        new GeoPoint(-0.00014208, -4.48E-06),
        new GeoPoint(-0.00014976, -4.352E-05),
        new GeoPoint(-0.00013824, -4.352E-05),
        new GeoPoint(-0.00013568, -4.032E-05),
        new GeoPoint(-0.00012096, -5.76E-06),
        new GeoPoint(-9.408E-05, -1.152E-05),
        new GeoPoint(-9.408E-05, -2.88E-05),
        new GeoPoint(-8.192E-05, -3.136E-05),
        new GeoPoint(-6.912E-05, -3.392E-05),
        new GeoPoint(-5.888E-05, -3.264E-05),
        new GeoPoint(-4.416E-05, -3.008E-05),
        new GeoPoint(-4.48E-05, -1.408E-05),
        new GeoPoint(-1.216E-05, -1.408E-05),
        new GeoPoint(-1.28E-05, -4.48E-05),
        new GeoPoint(-2.56E-05, -0.00011392),
        new GeoPoint(-1.28E-05, -0.00011392),
        new GeoPoint(3.584E-05, -1.472E-05),
        new GeoPoint(0.00012224, -1.408E-05),
        new GeoPoint(0.0001376, -1.024E-05)
    ];
    /// <summary>
    /// The Heavy outline has 52 vertices. Both vertices on its axis, the starting (0.000281088,
    /// -1.152E-06) and the far end (-0.00027072, -1.152E-06), share the same negative second
    /// coordinate. The mirror line is therefore shifted by that amount rather than lying at zero.
    /// Its second coordinate reaches 0.000268416 and -0.00027072, nearly matching its
    /// first-coordinate extent.
    /// </summary>
    private static readonly List<GeoPoint> mHeavyPoints =
    [
        new GeoPoint(0.000281088, -1.152E-06),
        new GeoPoint(0.00027648, 9.216E-06),
        new GeoPoint(0.00026496, 1.8432E-05),
        new GeoPoint(0.000243072, 2.6496E-05),
        new GeoPoint(0.000209664, 2.9952E-05),
        new GeoPoint(8.7552E-05, 3.3408E-05),
        new GeoPoint(5.8752E-05, 7.488E-05),
        new GeoPoint(7.1424E-05, 7.0272E-05),
        new GeoPoint(0.000107136, 6.912E-05),
        new GeoPoint(0.000107136, 0.00010944),
        new GeoPoint(7.3728E-05, 0.00010944),
        new GeoPoint(4.8384E-05, 9.792E-05),
        new GeoPoint(-5.184E-05, 0.000252288),
        new GeoPoint(-6.2208E-05, 0.000263808),
        new GeoPoint(-8.064E-05, 0.000268416),
        new GeoPoint(-2.0736E-05, 7.9488E-05),
        new GeoPoint(-2.0736E-05, 3.2256E-05),
        new GeoPoint(-0.000125568, 3.1104E-05),
        new GeoPoint(-0.000165888, 2.7648E-05),
        new GeoPoint(-0.000188928, 2.0736E-05),
        new GeoPoint(-0.000244224, 8.4096E-05),
        new GeoPoint(-0.000255744, 9.3312E-05),
        new GeoPoint(-0.000269568, 9.3312E-05),
        new GeoPoint(-0.0002304, 6.912E-06),
        new GeoPoint(-0.000254592, 5.76E-06),
        new GeoPoint(-0.000267264, 3.456E-06),
        new GeoPoint(-0.00027072, -1.152E-06),
        new GeoPoint(-0.000267264, -5.76E-06),
        new GeoPoint(-0.000254592, -8.064E-06),
        new GeoPoint(-0.0002304, -9.216E-06),
        new GeoPoint(-0.000269568, -9.5616E-05),
        new GeoPoint(-0.000255744, -9.5616E-05),
        new GeoPoint(-0.000244224, -8.64E-05),
        new GeoPoint(-0.000188928, -2.304E-05),
        new GeoPoint(-0.000165888, -2.9952E-05),
        new GeoPoint(-0.000125568, -3.3408E-05),
        new GeoPoint(-2.0736E-05, -3.456E-05),
        new GeoPoint(-2.0736E-05, -8.1792E-05),
        new GeoPoint(-8.064E-05, -0.00027072),
        new GeoPoint(-6.2208E-05, -0.000266112),
        new GeoPoint(-5.184E-05, -0.000254592),
        new GeoPoint(4.8384E-05, -0.000100224),
        new GeoPoint(7.3728E-05, -0.000111744),
        new GeoPoint(0.000107136, -0.000111744),
        new GeoPoint(0.000107136, -7.1424E-05),
        new GeoPoint(7.1424E-05, -7.2576E-05),
        new GeoPoint(5.8752E-05, -7.7184E-05),
        new GeoPoint(8.7552E-05, -3.5712E-05),
        new GeoPoint(0.000209664, -3.2256E-05),
        new GeoPoint(0.000243072, -2.88E-05),
        new GeoPoint(0.00026496, -2.0736E-05),
        new GeoPoint(0.00027648, -1.152E-05)
    ];
    /// <summary>
    /// The HeavyFourEngines outline has 62 vertices, the most of any list here, and is an exact
    /// mirror. Its first coordinate spans 0.000327936 to -0.00032256, i.e. 0.000650496. That is
    /// about 4.76 times the GeneralAviation span of 0.000136704, so drawing all icons at one scale
    /// keeps this one the largest. The second coordinate reaches ±0.0003024.
    /// </summary>
    private static readonly List<GeoPoint> mHeavyFourEnginesPoints =
    [
        new GeoPoint(0.000327936, 0.0),
        new GeoPoint(0.000321216, 1.6128E-05),
        new GeoPoint(0.000306432, 2.5536E-05),
        new GeoPoint(0.000284928, 3.0912E-05),
        new GeoPoint(0.000251328, 3.6288E-05),
        new GeoPoint(0.00014112, 3.8976E-05),
        new GeoPoint(8.3328E-05, 0.0001008),
        new GeoPoint(9.8112E-05, 0.0001008),
        new GeoPoint(0.000126336, 9.6768E-05),
        new GeoPoint(0.00012768, 0.000135744),
        new GeoPoint(9.2736E-05, 0.000137088),
        new GeoPoint(5.376E-05, 0.000133056),
        new GeoPoint(5.376E-06, 0.000182784),
        new GeoPoint(4.8384E-05, 0.00018144),
        new GeoPoint(4.8384E-05, 0.000219072),
        new GeoPoint(5.376E-06, 0.000220416),
        new GeoPoint(-1.8816E-05, 0.000216384),
        new GeoPoint(-9.0048E-05, 0.000297024),
        new GeoPoint(-0.000118272, 0.000301056),
        new GeoPoint(-0.000143808, 0.0003024),
        new GeoPoint(-0.000122304, 0.00028896),
        new GeoPoint(-2.5536E-05, 0.000122304),
        new GeoPoint(2.688E-06, 3.8976E-05),
        new GeoPoint(-8.3328E-05, 4.032E-05),
        new GeoPoint(-0.000177408, 3.6288E-05),
        new GeoPoint(-0.000211008, 2.9568E-05),
        new GeoPoint(-0.000290304, 0.000111552),
        new GeoPoint(-0.00031584, 0.000111552),
        new GeoPoint(-0.00028896, 1.0752E-05),
        new GeoPoint(-0.0003024, 9.408E-06),
        new GeoPoint(-0.00031584, 4.032E-06),
        new GeoPoint(-0.00032256, 0.0),
        new GeoPoint(-0.00031584, -4.032E-06),
        new GeoPoint(-0.0003024, -9.408E-06),
        new GeoPoint(-0.00028896, -1.0752E-05),
        new GeoPoint(-0.00031584, -0.000111552),
        new GeoPoint(-0.000290304, -0.000111552),
        new GeoPoint(-0.000211008, -2.9568E-05),
        new GeoPoint(-0.000177408, -3.6288E-05),
        new GeoPoint(-8.3328E-05, -4.032E-05),
        new GeoPoint(2.688E-06, -3.8976E-05),
        new GeoPoint(-2.5536E-05, -0.000122304),
        new GeoPoint(-0.000122304, -0.00028896),
        new GeoPoint(-0.000143808, -0.0003024),
        new GeoPoint(-0.000118272, -0.000301056),
        new GeoPoint(-9.0048E-05, -0.000297024),
        new GeoPoint(-1.8816E-05, -0.000216384),
        new GeoPoint(5.376E-06, -0.000220416),
        new GeoPoint(4.8384E-05, -0.000219072),
        new GeoPoint(4.8384E-05, -0.00018144),
        new GeoPoint(5.376E-06, -0.000182784),
        new GeoPoint(5.376E-05, -0.000133056),
        new GeoPoint(9.2736E-05, -0.000137088),
        new GeoPoint(0.00012768, -0.000135744),
        new GeoPoint(0.000126336, -9.6768E-05),
        new GeoPoint(9.8112E-05, -0.0001008),
        new GeoPoint(8.3328E-05, -0.0001008),
        new GeoPoint(0.00014112, -3.8976E-05),
        new GeoPoint(0.000251328, -3.6288E-05),
        new GeoPoint(0.000284928, -3.0912E-05),
        new GeoPoint(0.000306432, -2.5536E-05),
        new GeoPoint(0.000321216, -1.6128E-05)
    ];
    /// <summary>
    /// The Helicopter outline has 42 vertices and is nearly mirrored. It has four long, narrow
    /// spikes, two per side. For example, it moves from (5.8752E-05, 2.5568E-05) out to
    /// (0.000124576, 0.000103904) and back in to (4.5696E-05, 2.7744E-05). Because that spike
    /// reaches further along the first coordinate than the starting vertex at 0.000101728, this is
    /// the one list that does not start at its largest first coordinate.
    /// </summary>
    private static readonly List<GeoPoint> mHelicopterPoints =
    [
        new GeoPoint(0.000101728, -1.088E-06),
        new GeoPoint(9.6832E-05, 9.248E-06),
        new GeoPoint(8.4864E-05, 1.7952E-05),
        new GeoPoint(7.1808E-05, 2.2848E-05),
        new GeoPoint(5.8752E-05, 2.5568E-05),
        new GeoPoint(0.000124576, 0.000103904),
        new GeoPoint(0.000115328, 0.000110432),
        new GeoPoint(4.5696E-05, 2.7744E-05),
        new GeoPoint(3.2096E-05, 2.8832E-05),
        new GeoPoint(1.4688E-05, 2.8288E-05),
        new GeoPoint(-5.3856E-05, 0.000110432),
        new GeoPoint(-6.0928E-05, 0.000104448),
        new GeoPoint(2.72E-06, 2.7744E-05),
        new GeoPoint(-1.2512E-05, 2.5568E-05),
        new GeoPoint(-2.3936E-05, 2.1216E-05),
        new GeoPoint(-4.18912E-05, 1.1424E-05),
        new GeoPoint(-9.3024E-05, 1.0336E-05),
        new GeoPoint(-9.9008E-05, 2.448E-05),
        new GeoPoint(-0.000106624, 3.3184E-05),
        new GeoPoint(-0.000121312, 2.5568E-05),
        new GeoPoint(-0.000125664, 1.3056E-05),
        new GeoPoint(-0.000128384, 0.0),
        new GeoPoint(-0.000125664, -1.5232E-05),
        new GeoPoint(-0.000121312, -2.7744E-05),
        new GeoPoint(-0.000106624, -3.536E-05),
        new GeoPoint(-9.9008E-05, -2.6656E-05),
        new GeoPoint(-9.3024E-05, -1.2512E-05),
        new GeoPoint(-4.18912E-05, -1.36E-05),
        new GeoPoint(-2.3936E-05, -2.3392E-05),
        new GeoPoint(-1.2512E-05, -2.7744E-05),
        new GeoPoint(2.72E-06, -2.992E-05),
        new GeoPoint(-6.0928E-05, -0.000106624),
        new GeoPoint(-5.3856E-05, -0.000112608),
        new GeoPoint(1.4688E-05, -3.0464E-05),
        new GeoPoint(3.2096E-05, -3.1008E-05),
        new GeoPoint(4.5696E-05, -2.992E-05),
        new GeoPoint(0.000115328, -0.000112608),
        new GeoPoint(0.000124576, -0.00010608),
        new GeoPoint(5.8752E-05, -2.7744E-05),
        new GeoPoint(7.1808E-05, -2.5024E-05),
        new GeoPoint(8.4864E-05, -2.0128E-05),
        new GeoPoint(9.6832E-05, -1.1424E-05)
    ];
    /// <summary>
    /// The Fighter outline has 24 vertices, the fewest, and is an exact mirror. At its negative
    /// end, three collinear vertices share first coordinate -0.000128928, at second 5.2768E-05, 0
    /// and -5.2768E-05. The middle one adds no corner, but it gives the list a vertex on the zero
    /// line at both ends, like the other exactly mirrored lists.
    /// </summary>
    private static readonly List<GeoPoint> mFighterPoints =
    [
        new GeoPoint(0.000126752, 0.0),
        new GeoPoint(0.000105536, 8.16E-06),
        new GeoPoint(6.5824E-05, 1.6864E-05),
        new GeoPoint(7.616E-06, 2.5568E-05),
        new GeoPoint(-4.4064E-05, 7.9968E-05),
        new GeoPoint(-2.448E-05, 7.9968E-05),
        new GeoPoint(-2.5024E-05, 9.0848E-05),
        new GeoPoint(-6.9088E-05, 9.0848E-05),
        new GeoPoint(-6.8E-05, 1.904E-05),
        new GeoPoint(-9.1392E-05, 1.904E-05),
        new GeoPoint(-0.000112064, 5.2768E-05),
        new GeoPoint(-0.000128928, 5.2768E-05),
        new GeoPoint(-0.000128928, 0.0),
        new GeoPoint(-0.000128928, -5.2768E-05),
        new GeoPoint(-0.000112064, -5.2768E-05),
        new GeoPoint(-9.1392E-05, -1.904E-05),
        new GeoPoint(-6.8E-05, -1.904E-05),
        new GeoPoint(-6.9088E-05, -9.0848E-05),
        new GeoPoint(-2.5024E-05, -9.0848E-05),
        new GeoPoint(-2.448E-05, -7.9968E-05),
        new GeoPoint(-4.4064E-05, -7.9968E-05),
        new GeoPoint(7.616E-06, -2.5568E-05),
        new GeoPoint(6.5824E-05, -1.6864E-05),
        new GeoPoint(0.000105536, -8.16E-06)
    ];

   
    /// <summary>
    /// Returns the outline for the icon as the shared static list itself, not a copy. Any change
    /// made through the result is seen by every later call that maps to the same list. With the
    /// fallback arm, that includes every icon value the switch does not name. Because AircraftIcon
    /// is an enum, the receiver cannot be null.
    /// </summary>
    public static List<GeoPoint> GetPoints(this AircraftIcon icon)
    {
        // The switch expression compares against distinct constants, so the order of the named
        // arms does not change the result. A value matching none of them, including an integer
        // cast to AircraftIcon that names no member, such as (AircraftIcon)999, falls to the
        // discard arm and gets the airliner outline. So the method never throws for an unlisted
        // value. Since every field is assigned at initialization, it never returns null.
        return icon switch
        {
            AircraftIcon.GeneralAviation => mGaPoints,
            AircraftIcon.LightTwin => mLightTwinPoints,
            AircraftIcon.TailJets => mTailJetPoints,
            AircraftIcon.LargeTwin => mLargeTwinPoints,
            AircraftIcon.Heavy => mHeavyPoints,
            AircraftIcon.HeavyFourEngines => mHeavyFourEnginesPoints,
            AircraftIcon.Fighter => mFighterPoints,
            AircraftIcon.Helicopter => mHelicopterPoints,
            _ => mAirlinerPoints
        };
    }
}
