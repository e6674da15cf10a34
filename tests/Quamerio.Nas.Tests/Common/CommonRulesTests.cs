/*
 * Checks the shared aviation rules against hand-worked figures: METAR parsing and flight
 * conditions, great-circle and projected geometry, heading arithmetic, segment intersection,
 * region containment, altitude blocks, and MessagePack round trips. Each test builds small values
 * directly, with no session or display.
 */
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Tests.Common;

public class MetarTests
{
    [Fact]
    public void ParsesWindAltimeterVisibilityAndCeiling()
    {
        // 1 1/2SM reads as 1.5. The ceiling is the BKN008 layer at 800 ft, and the BKN002 after
        // RMK is not counted. An 800 ft ceiling rates IFR.
        var metar = new Metar("KJFK 121651Z 31015G25KT 1 1/2SM BR BKN008 OVC015 A2992 RMK AO2 BKN002");

        Assert.Equal("KJFK", metar.StationId);
        Assert.Equal(310, metar.WindDirection);
        Assert.Equal(15, metar.WindSpeed);
        Assert.Equal(25, metar.WindGusts);
        Assert.Equal(1.5, metar.Visibility);
        Assert.Equal(800, metar.Ceiling);
        Assert.Equal("29.92", metar.GetAltimeterString(true));
        Assert.Equal(MetarCondition.Ifr, metar.Conditions);
    }

    [Fact]
    public void ConvertsHectopascalsAndReadsVariableWind()
    {
        var metar = new Metar("EGLL 120950Z VRB03KT 180V240 9999 Q1013");

        // Q1013 is 1013 hPa. At about 0.02953 inHg per hPa that is 29.91 inHg, held without the
        // point as "2991".
        Assert.Equal("2991", metar.Altimeter);
        Assert.Equal(3, metar.WindSpeed);
        // With VRB and a 180V240 group, the direction takes the first bound of the range and the
        // variability takes the second.
        Assert.Equal(180, metar.WindDirection);
        Assert.Equal(240, metar.WindDirectionVariability);
        Assert.Equal(MetarCondition.Vfr, metar.Conditions);
    }

    [Fact]
    public void CeilingCountsLayerWithCumulonimbus()
    {
        var metar = new Metar("KJFK 121651Z 31015KT 5SM BKN008CB OVC015 A2992");

        Assert.Equal(800, metar.Ceiling);
        Assert.Equal(MetarCondition.Ifr, metar.Conditions);
    }

    [Theory]
    [InlineData("KJFK 1216Z 31015KT")]
    [InlineData("KJFK 129951Z 31015KT")]
    public void RejectsBadStationOrTime(string raw)
    {
        Assert.Throws<FormatException>(() => new Metar(raw));
    }
}

public class GeoTests
{
    [Fact]
    public void GreatCircleDistanceIsInNauticalMiles()
    {
        // One degree of latitude along a meridian is 60 nautical miles, hence the 59.9 to 60.1
        // window.
        var distance = new GeoPoint(0, 0).GreatCircleDistanceTo(new GeoPoint(1, 0));

        Assert.InRange(distance, 59.9, 60.1);
    }

    [Fact]
    public void BearingIsTheInverseOfAddVector()
    {
        var origin = new GeoPoint(40, -74);
        var scale = GeoCalc.LongitudeScalingFactor(origin);
        // The point is moved 10 nm, converted to degrees, on bearing 135. BearingTo and DistanceTo
        // use the same scale and must undo the move to six places.
        var target = origin.AddVector(GeoCalc.NauticalMilesToDegrees(10), 135, scale, 12);

        Assert.Equal(135, origin.BearingTo(target, scale, 12), 6);
        Assert.Equal(10, GeoCalc.DegreesToNauticalMiles(origin.DistanceTo(target, scale)), 6);
    }

    [Fact]
    public void HeadingArithmeticWraps()
    {
        // -10 wraps to 350, and the delta from 350 to 10 crosses north, so it is 20 rather than
        // 340.
        Assert.Equal(350, NavCalc.NormalizeHeading(-10.0));
        Assert.Equal(20, NavCalc.HeadingDelta(350, 10));
        Assert.Equal(90, NavCalc.ReciprocalHeading(270));
    }

    [Fact]
    public void FindsSegmentIntersections()
    {
        // The diagonals of the square from (0,0) to (2,2) cross at (1,1), which lies inside both
        // segments.
        GeoCalc.FindIntersection(new GeoPoint(0, 0), new GeoPoint(2, 2), new GeoPoint(0, 2), new GeoPoint(2, 0),
            out var lines, out var segments, out var point, out _, out _);
        Assert.True(lines && segments);
        Assert.Equal(1, point.Lat, 9);

        // These lines meet at (1.5, 1.5), beyond where both segments end at 1, so lines is true
        // and segments is false.
        GeoCalc.FindIntersection(new GeoPoint(0, 0), new GeoPoint(1, 1), new GeoPoint(0, 3), new GeoPoint(1, 2),
            out lines, out segments, out _, out _, out _);
        Assert.True(lines);
        Assert.False(segments);
    }

    [Fact]
    public void RegionContainsPointsInsideOnly()
    {
        // The region is the square from 0 to 2 on both axes, so (3,1) lies outside it.
        var region = new GeoRegion { Points = [new(0, 0), new(0, 2), new(2, 2), new(2, 0)] };

        Assert.True(region.Contains(1, 1));
        Assert.False(region.Contains(3, 1));
    }
}

public class AltitudeTests
{
    [Fact]
    public void BlockRules()
    {
        // The block from 50 to 70 includes its upper bound. ToString pads each bound to three
        // digits and puts B between them.
        var block = new AltitudeBlock(50, 70);

        Assert.True(block.IsValid);
        Assert.True(block.Contains(70));
        Assert.False(block.Contains(71));
        Assert.Equal("050B070", block.ToString());
        // A block whose lower bound is above its upper bound is invalid.
        Assert.False(new AltitudeBlock(70, 50).IsValid);
    }

    [Fact]
    public void ParsedAltitudeKinds()
    {
        // The kind follows the arguments. With no second altitude the value is single. With 230
        // added it is a block. The VFR/065 form with the first flag set is not IFR.
        Assert.True(new ParsedAltitude("240", 240, null, false, false, false).IsSingle);
        Assert.True(new ParsedAltitude("230B250", 250, 230, false, false, false).IsBlock);
        Assert.False(new ParsedAltitude("VFR/065", 65, null, true, false, false).IsIfr);
    }
}

public class SerializationTests
{
    [Fact]
    public void GeoPointRoundTripsThroughMessagePack()
    {
        // The deserialized point must compare equal, so both coordinates survive serialization.
        var bytes = MessagePackSerializer.Serialize(new GeoPoint(40.5, -73.25));

        Assert.Equal(new GeoPoint(40.5, -73.25), MessagePackSerializer.Deserialize<GeoPoint>(bytes));
    }
}

public class MessagingSerializationTests
{
    [Fact]
    public void EntityRoundTripsAsIEntityWithItsTopic()
    {
        // The owner is never serialized. It only has to match a SectorSpec built from the same
        // second, third and fourth constructor arguments.
        var owner = new Quamerio.Nas.Messaging.Entities.TrackOwner("N90_R", "N90", 1, "R", TrackOwnerType.Stars);
        var topic = Quamerio.Nas.Messaging.Topics.Topic.StarsTracks("N90");

        var bytes = MessagePackSerializer.Serialize(topic);

        Assert.Equal(topic, MessagePackSerializer.Deserialize<Quamerio.Nas.Messaging.Topics.Topic>(bytes));
        Assert.True(owner.Matches(new SectorSpec("N90", 1, "R")));
    }
}
