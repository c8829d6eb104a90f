/*
 * Tests small shared services in isolation: direction mapping in Constants, CTimerCtrl driven by
 * manual ticks, lookups in CTBLInfo and CStringMgr, and the byte shift applied to saves.
 */
using UnityEngine;
using Xunit;

[Collection("Game")]
public class ServicesTests
{
    public ServicesTests()
    {
        GameFixture.Reset();
    }

    [Fact]
    public void DirectionsMapBothWays()
    {
        Assert.Equal(Vector3.right, Constants.GetDirectionByInt(0));
        Assert.Equal(Vector3.back, Constants.GetDirectionByInt(1));
        Assert.Equal(Vector3.zero, Constants.GetDirectionByInt(-1));
        // Each direction is doubled and nudged by 0.1 on x and z, so the reverse mapping must
        // accept a vector that is not unit length and slightly off axis.
        for (int d = 0; d < 4; d++)
            Assert.Equal(d, Constants.GetIntByDirection(Constants.GetDirectionByInt(d) * 2 + new Vector3(0.1f, 0, 0.1f)));
    }

    [Fact]
    public void TimerWaitsTheFirstDelayThenRepeatsUntilStopped()
    {
        int calls = 0;
        CTimerCtrl timer = new CTimerCtrl();
        timer.Start(0.5f, 1f, () => calls++);
        // Each step ticks 0.02 s, then calls Update. After 20 steps (0.4 s) the 0.5 s first delay
        // has not passed. Ten more steps reach 0.6 s and the first call. Fifty more reach 1.6 s,
        // past the repeat at 1.5 s.
        for (int i = 0; i < 20; i++) { StandIn.Tick(0.02f); timer.Update(); }
        Assert.Equal(0, calls);
        for (int i = 0; i < 10; i++) { StandIn.Tick(0.02f); timer.Update(); }
        Assert.Equal(1, calls);
        for (int i = 0; i < 50; i++) { StandIn.Tick(0.02f); timer.Update(); }
        Assert.Equal(2, calls);
        timer.Stop();
        // After Stop, two more seconds add no calls, and IsActive reports false.
        for (int i = 0; i < 100; i++) { StandIn.Tick(0.02f); timer.Update(); }
        Assert.Equal(2, calls);
        Assert.False(timer.IsActive());
    }

    [Fact]
    public void TablesGiveRowsAndNullForUnknownIds()
    {
        // Combo id 50 returns the same score as 5, and 4 the same as 3. An unknown tank level or
        // stage id returns null.
        Assert.Equal(CTBLInfo.Inst.GetCombo(5).nScore, CTBLInfo.Inst.GetCombo(50).nScore);
        Assert.Equal(CTBLInfo.Inst.GetCombo(3).nScore, CTBLInfo.Inst.GetCombo(4).nScore);
        Assert.Null(CTBLInfo.Inst.GetTank(1, 9));
        Assert.Null(CTBLInfo.Inst.GetStageByID(99));
        Assert.Equal(2, CTBLInfo.Inst.GetTank(1, 2).nLev);
        Assert.Equal("Claimed", CStringMgr.Instance.GetCommonString(141));
    }

    [Fact]
    public void SaveEncodingShiftsAndRestoresEveryByte()
    {
        // Includes 0 and 255, so the encode and decode round trip is checked at both ends of the
        // byte range.
        byte[] buf = { 0, 100, 200, 255 };
        CTEncrypt.Instance.Code_ShiftByte(ref buf, buf.Length);
        Assert.NotEqual(new byte[] { 0, 100, 200, 255 }, buf);
        CTEncrypt.Instance.Decode_ShiftByte(ref buf, 0, buf.Length);
        Assert.Equal(new byte[] { 0, 100, 200, 255 }, buf);
    }
}
