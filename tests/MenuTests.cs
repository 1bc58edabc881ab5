using System.Text.RegularExpressions;
using Objectlibrary;
using Xunit;

namespace FenroRix.Tests
{
    /// <summary>
    /// In the menu: Up wraps from Back to Exit, Down wraps back to Back; the radio is raised and
    /// the effects lowered; the credits are opened and closed; Enter on Exit quits.
    /// </summary>
    public class MenuRun : System.IDisposable
    {
        internal GameRun run;

        public MenuRun()
        {
            GeneralVariables.radioVolume = GeneralVariables.effectVolume = 0.5f;
            run = new GameRun("300\n1 Up\n1\n1 Down\n1\n1 Down\n1\n1 Right\n1\n1 Down\n1\n1 Left\n1\n1 Down\n1\n1 Enter\n60\n1 Space\n60\n1 Down\n1\n1 Enter\n1\n300\n");
        }

        public void Dispose()
        {
            GeneralVariables.radioVolume = GeneralVariables.effectVolume = 0.5f;
        }
    }

    public class MenuTests : IClassFixture<MenuRun>
    {
        GameRun run;

        public MenuTests(MenuRun fixture)
        {
            run = fixture.run;
        }

        [Fact]
        public void UpAndDownMoveThePointerWrappingAtBothEndsAndEnterOnExitQuits()
        {
            // Every move and every volume step plinks: six moves and two steps.
            Assert.Equal(8, Regex.Matches(run.output, "cue MenuPlink").Count);
            // Had the pointer not wrapped, Enter on the row after Credits would not quit.
            Assert.Equal("300\n", run.inputLeft);
        }

        [Fact]
        public void LeftAndRightChangeTheVolumesInTheMenuAndOnTheSoundCategories()
        {
            Assert.Equal(0.6f, GeneralVariables.radioVolume);
            Assert.Equal(0.4f, GeneralVariables.effectVolume);
            Assert.Contains("text 0.6\n  text 0.6\n  text 0.5", run.output);
            Assert.Contains("text 0.6\n  text 0.6\n  text 0.4", run.output);
            // The menu keeps the game muted, so only the menu's own category takes it at once.
            Assert.Contains("volume Menu 0.4", run.output);
        }

        [Fact]
        public void EnterOnCreditsShowsTheCreditsAndSpaceClosesThem()
        {
            int credits = run.output.IndexOf("text FenroRix v. ASSEMBLY 2009\\n");
            Assert.True(credits > 0);
            Assert.Contains("text Press <Space> or B-button to go back to pause menu...", run.output);
            Assert.Contains("texture Textures\\Menut", run.output.Substring(credits));
        }
    }
}
