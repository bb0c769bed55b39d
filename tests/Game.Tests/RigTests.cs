using UnityEngine;
using Xunit;

public class RigTests : World
{
    [Fact]
    public void PlayerRigStandsOnTheGroundWithControl()
    {
        PlayerRig r = Rig.Player();
        Host.Run(2f);
        Assert.True(r.controller.isGrounded);
        Assert.Equal(0f, r.root.transform.position.y, 2);
        Assert.True(r.player.controlable);
        Assert.False(r.player.loseControl);
        Assert.True(r.anim.GetCurrentAnimatorStateInfo(0).IsName("Walk"));
    }
}
