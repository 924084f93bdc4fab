/*
 * Drives the base's background-picture editor through simulated taps and holds on a booted host.
 * It checks the picture's transform, the child's flip scale, the material's opacity and the loaded
 * texture. Each test starts with OpenBG, which boots the host (with an --image argument naming a
 * generated PNG header file, or with no arguments) and walks the menus into the picture editor.
 * Every later tap acts on that state. B and Picture read back through Host.GM on each access, so
 * they always reflect the current editor.
 */
using System.IO;
using Player;
using UnityEngine;
using Xunit;

// The background picture laid under a base while it is edited.
public class BackgroundTests : GameTest
{
    static bgimage B => Host.GM.bgimg;

    /// <summary>
    /// Null until an image has been opened, as the no-image test checks.
    /// </summary>
    static Texture Picture => B.BG_child_renderer.material.mainTexture;

    // An image file of that size: a PNG's signature and header, all the stand-in reads of it.
    static string ImageFile(int width, int height)
    {
        // Width and height are each written big-endian in two bytes: 64 gives b[18]=0 and
        // b[19]=64, so only sizes below 65536 come through whole.
        byte[] b = new byte[33];
        new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 }.CopyTo(b, 0);
        b[18] = (byte)(width >> 8); b[19] = (byte)width;
        b[22] = (byte)(height >> 8); b[23] = (byte)height;
        b[24] = 8; b[25] = 6;
        // Every call writes the same temp file, so the size from the latest call wins.
        string path = Path.Combine(Path.GetTempPath(), "bgimage-test.png");
        File.WriteAllBytes(path, b);
        return path;
    }

    // The first base's editor with the picture editor open ("BG"); the host given an image, loaded.
    static void OpenBG(bool load = true)
    {
        // Without load the host boots with no arguments, which leaves open nothing to pick.
        Host.Boot(load ? new[] { "--image", ImageFile(64, 48) } : new string[0]);
        Host.Tap("coc");
        Host.Tap("view");
        Host.Tap("defense");
        Host.Tap("edit");
        Host.Tap("BG");
        if (load) Host.Tap("open");
    }

    [Fact]
    public void BGOpensThePictureWhichOpenLoadsAndItsButtonsMoveUntilBGOFFGoesBackToTheEditor()
    {
        OpenBG();
        gm g = Host.GM;
        // 3 means the picture editor is open; BGOFF drops it to 2, and save then drops it to 1.
        Assert.Equal(3, g.defensemode_event_state);
        Assert.True(B.BGtr.gameObject.activeSelf);
        Assert.Equal((64, 48), (Picture.width, Picture.height));
        Assert.Contains("open: picked file://", output.ToString());
        float x = B.BGtr.position.x;

        Host.Tap("m_1");
        // Compared to three decimal places because 0.1 is not exact in float.
        Assert.Equal(x + 0.1f, B.BGtr.position.x, 3);

        Host.Tap("BGOFF");
        Assert.Equal(2, g.defensemode_event_state);
        Assert.False(B.mainCam.gameObject.activeSelf);
        Assert.True(Host.Tap("save"));
        Assert.Equal(1, g.defensemode_event_state);
        NoExceptions();
    }

    // Each move or scale button steps the picture's place or size by 0.1.
    [Theory]
    [InlineData("m_1", false, 0.1f, 0f, 0f)]
    [InlineData("m_5", false, 0f, 0f, -0.1f)]
    [InlineData("m_7", false, -0.1f, 0f, 0f)]
    [InlineData("m_11", false, 0f, 0f, 0.1f)]
    [InlineData("s_horizontal_possitive", true, 0.1f, 0f, 0f)]
    [InlineData("s_horizontal_negative", true, -0.1f, 0f, 0f)]
    [InlineData("s_vertical_possitive", true, 0f, 0.1f, 0f)]
    [InlineData("s_vertical_negative", true, 0f, -0.1f, 0f)]
    public void MoveAndScaleButtonsStepThePicture(string button, bool scale, float dx, float dy, float dz)
    {
        OpenBG();
        // Move buttons change the world position and scale buttons the local scale; the two axes
        // not named in the data must stay where they were.
        Vector3 before = scale ? B.BGtr.localScale : B.BGtr.position;
        Host.Tap(button);
        Vector3 after = scale ? B.BGtr.localScale : B.BGtr.position;
        Assert.Equal(dx, after.x - before.x, 3);
        Assert.Equal(dy, after.y - before.y, 3);
        Assert.Equal(dz, after.z - before.z, 3);
    }

    [Fact]
    public void FlipsAndTogglesGoBackAndForthAndSeeThroughStaysWithinOpaqueUntilReopened()
    {
        OpenBG();
        Host.Tap("inverse_horizontal");
        Host.Tap("inverse_vertical");
        // Each flip negates one axis of the child's scale, so a second tap on the same button
        // restores that axis.
        Assert.Equal((-1f, -1f), (B.BG_child_tr.localScale.x, B.BG_child_tr.localScale.y));
        Host.Tap("inverse_horizontal");
        Assert.Equal((1f, -1f), (B.BG_child_tr.localScale.x, B.BG_child_tr.localScale.y));

        Host.Tap("guide_line");
        Host.Tap("show_image");
        Assert.False(B.guideline_parent.activeSelf);
        Assert.False(B.BGtr.gameObject.activeSelf);
        Host.Tap("guide_line");
        Host.Tap("show_image");
        Assert.True(B.guideline_parent.activeSelf);
        Assert.True(B.BGtr.gameObject.activeSelf);

        Host.Tap("t_up");
        // Opacity starts at 1 and t_up cannot raise it further; each other step is 0.1, giving 1,
        // 0.9, 0.8, then 0.9.
        Assert.Equal(1f, B.BG_child_renderer.material.color.a, 3);
        Host.Tap("t_down");
        Host.Tap("t_down");
        Assert.Equal(0.8f, B.BG_child_renderer.material.color.a, 3);
        Host.Tap("t_up");
        Assert.Equal(0.9f, B.BG_child_renderer.material.color.a, 3);
        Host.Tap("BGOFF");
        Host.Tap("BG");
        // Leaving and reopening the editor resets opacity to 1.
        Assert.Equal(1f, B.BG_child_renderer.material.color.a, 3);
    }

    // Held, a "continue_touch" button repeats every 0.2 s (and once more as the finger lifts);
    // any other fires once, when the finger lifts. A touch that begins off the buttons is no press.
    [Fact]
    public void HoldingRepeatsOnlyContinueTouchButtons()
    {
        OpenBG();
        float z = B.BGtr.position.z;
        Host.Hold("m_11", 1f);
        // A 1 s hold gives five repeats at 0.2 s plus one on lift: 6 × 0.1 = 0.6.
        Assert.Equal(0.6f, B.BGtr.position.z - z, 3);
        Host.Hold("inverse_horizontal", 1f);
        // Not a repeating button, so it flips once despite the hold.
        Assert.Equal(-1f, B.BG_child_tr.localScale.x);
        Host.Tap("m_1");
        // x is read after the tap, so only the drag could move the picture from here.
        float x = B.BGtr.position.x;
        Host.Drag(640, 400, 270, 430);
        Assert.Equal(x, B.BGtr.position.x);
    }

    [Fact]
    public void WithNoImageOpenPicksNothingAndThePictureButtonsDoNothing()
    {
        OpenBG(load: false);
        Host.Tap("open");
        Assert.Contains("open: nothing picked", output.ToString());
        // No texture is set when nothing is picked.
        Assert.Null(Picture);
        Vector3 at = B.BGtr.position;
        Host.Tap("m_1");
        Host.Tap("guide_line");
        Host.Tap("show_image");
        Assert.Equal(at, B.BGtr.position);
        // The guide line stays shown and the picture stays hidden, so both toggles were ignored
        // without an image.
        Assert.True(B.guideline_parent.activeSelf);
        Assert.False(B.BGtr.gameObject.activeSelf);
        Host.Tap("BGOFF");
        // BGOFF still leads back to the base editor.
        Assert.Equal(2, Host.GM.defensemode_event_state);
        NoExceptions();
    }
}
