/*
 * Applies the skin named by the first argument and builds one window of skinned controls: a check
 * list of four names, a number divider, a palette strip, a grid, a picture drawn in code and a
 * button. Application.Run then runs the message loop until the form is closed. The button opens a
 * skinned message box that lists the entries checked at that moment.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowSkin;
using WindowSkins;

/// <summary>
/// One skinned form with the WindowSkin controls the program's window does not use; the
/// argument names the skin (Green, Blue, Black, ...).
/// </summary>
public static class WindowSkinExample
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Enum.Parse with ignoreCase true accepts "green" as well as "Green"; an unknown name
        // throws, so the program stops before any window appears.
        if (args.Length > 0) Palette.CurrentSkin = (WindowsSkins)Enum.Parse(typeof(WindowsSkins), args[0], true);
        Form form = new Form { Text = "WindowSkin " + Palette.CurrentSkin, ClientSize = new Size(640, 480), StartPosition = FormStartPosition.CenterScreen };

        CheckList checks = new CheckList { Bounds = new Rectangle(14, 28, 200, 136) };
        foreach (string player in new[] { "Anna", "Bert", "Cleo", "Dora" }) checks.Add(player);
        checks.SetChecked(1, CheckState.Checked);
        NumberDevider devider = new NumberDevider { Location = new Point(230, 28) };
        devider.Init(120, 80, 20, -20, 10);
        PaletteControl palette = new PaletteControl { Bounds = new Rectangle(230, 130, 390, 34) };
        StringGridDrawer grid = new StringGridDrawer { Bounds = new Rectangle(14, 176, 300, 200) };
        // The picture is drawn in code, twenty circles stepping down and to the right on the
        // skin's background colour, so the example needs no image file.
        Bitmap picture = new Bitmap(600, 400);
        using (Graphics g = Graphics.FromImage(picture))
        {
            g.Clear(Palette.Colors[1]);
            for (int i = 0; i < 20; i++) g.DrawEllipse(Pens.DarkRed, i * 25, i * 15, 80, 80);
        }
        PictureControl pictureControl = new PictureControl { Bounds = new Rectangle(330, 176, 290, 200), Picture = picture };
        WindowSkin.Button message = new WindowSkin.Button { Text = "Message", Bounds = new Rectangle(14, 396, 110, 26) };
        // The checked entries are read when the button is clicked, so changes made after start-up
        // are shown; the second name starts out checked.
        message.Click += (s, e) => WindowSkin.MessageBox.Show("Checked: " + string.Join(", ", Array.ConvertAll(checks.CheckedObjects, o => o.ToString())), "CheckList");

        form.Controls.AddRange(new Control[] { checks, devider, palette, grid, pictureControl, message, new Border() });
        Application.Run(form);
    }
}
