/*
 * Checks UI behaviours alone or in the loaded scenes: settings controls and when they save,
 * localized captions, slide-in menus and the shared count of open menus, cancel handling, text
 * typing, colour parsing, random floor and wall variants, components allowed once, the accordion
 * layout and link clicks in rich text. Many components go on an inactive object so their fields
 * can be set before enabling runs their start-up code; frames are then run until the effect shows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalbeNex.Localization;
using TalbeNex.UI;
using ThePrincess.Core;
using ThePrincess.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace ThePrincess.Tests
{
    public class UITests : GameTest
    {
        /// <summary>
        /// Returned inactive so that Show or a shower enables it.
        /// </summary>
        private static SlideInOutMenu Menu(string name)
        {
            var menu = new GameObject(name).AddComponent<SlideInOutMenu>();
            menu.gameObject.SetActive(false);
            return menu;
        }

        [Fact]
        public void SettingsTakeEffectAtOnceAndAreSavedWhenTheMenuCloses()
        {
            OpenMainMenu();
            var counter = Find<FPSCounter>();
            // The FPS counter starts hidden for a player who has not turned it on.
            Assert.False(counter.gameObject.activeSelf);
            Find<SubmenuShower>().ShowMenu();
            Host.RunFrame();

            var music = Find<MusicVolumeChanger>();
            // The slider value is set and then Change is called. Music at 0 sets the music source
            // to 0 and shows the disabled icon; sfx at .5 keeps its icon hidden.
            music.GetComponent<Slider>().value = 0f;
            music.Change();
            Assert.Equal(0f, Find<AudioSource>("Music").volume);
            Assert.True(music.DisableImage.enabled);
            var sfx = Find<SfxVolumeChanger>();
            sfx.GetComponent<Slider>().value = .5f;
            sfx.Change();
            Assert.Equal(.5f, ApplicationSettings.SfxVolume);
            Assert.False(sfx.DisableImage.enabled);

            var fps = Find<FPSCounterToggle>();
            fps.GetComponent<Toggle>().isOn = true;
            // The counter appears as soon as the toggle changes.
            fps.Change();
            Assert.True(counter.gameObject.activeSelf);
            Host.RunFrames(20);
            Assert.Equal("30", counter.GetComponent<Text>().text);

            var languages = Find<LanguagesDropdown>();
            var dropdown = languages.GetComponent<Dropdown>();
            // Dropdown options carry images named by language code in the order EN, RU, so option
            // 1 is RU.
            Assert.Equal(new[] { "EN", "RU" }, dropdown.options.Select(option => option.image.name));
            dropdown.value = 1;
            languages.Change();
            // Nothing is written until the settings menu hides; then pref.txt holds one key=value
            // line per setting.
            Find<SettingsMenu>().Hide();
            var saved = File.ReadAllLines(Path.Combine(DataPath, "pref.txt"));
            Assert.Contains("Language=RU", saved);
            Assert.Contains("MusicVolume=0", saved);
            Assert.Contains("ShowFps=True", saved);
        }

        [Fact]
        public void LocalizatorShowsTheKeyInTheCurrentLanguageWhenEnabled()
        {
            var pack = ScriptableObject.CreateInstance<Localization>();
            pack.Entries.Add(new Localization.Entry { Key = "play", Language = Languages.EN, Value = "Play" });
            pack.Entries.Add(new Localization.Entry { Key = "play", Language = Languages.RU, Value = "Играть" });
            var caption = new GameObject("Caption");
            // The caption stays inactive until pack and key are set, since the text is chosen on
            // enable; after the language changes it is disabled and enabled again to pick up the
            // Russian value.
            caption.SetActive(false);
            var localizator = caption.AddComponent<UILocalizator>();
            localizator.LocalizationPack = pack;
            localizator.Key = "play";

            caption.SetActive(true);
            Assert.Equal("Play", caption.GetComponent<Text>().text);
            ApplicationSettings.Language = Languages.RU;
            caption.SetActive(false);
            caption.SetActive(true);
            Assert.Equal("Играть", caption.GetComponent<Text>().text);
        }

        [Fact]
        public void SlideMenuWaitsItsDelayAndAnimatesInAndOut()
        {
            var menu = Menu("Menu");
            // OnShowStarted fires inside Show, but with a .5 second delay the menu is still not
            // open after ten frames; it opens within the next ten and its slide then runs at least
            // a second.
            menu.StartOpenDelay = .5f;
            int started = 0;
            menu.OnShowStarted.AddListener(() => started++);

            menu.Show();
            Assert.Equal(1, started);
            Host.RunFrames(10);
            Assert.False(menu.IsOpened);
            Assert.True(Host.RunUntil(() => menu.IsOpened, 10));
            var opened = Time.time;
            Assert.True(Host.RunUntil(() => menu.AnimationDirection == AnimationDirections.Stopped));
            Assert.True(Time.time - opened >= 1f);

            // Hide turns the animation to Out at once; the menu deactivates when it ends and the
            // static open count falls back to 0.
            menu.Hide();
            Assert.Equal(AnimationDirections.Out, menu.AnimationDirection);
            Assert.True(Host.RunUntil(() => !menu.gameObject.activeSelf));
            Assert.Equal(0, MenuBase.OpenedMenusCount);
        }

        [Fact]
        public void ShowersOpenAndCloseTheirMenuAndHideAllClosesEveryMenu()
        {
            var first = Menu("First");
            var second = Menu("Second");
            var shower = new GameObject("Shower").AddComponent<SubmenuShower>();
            shower.Menu = first;

            // A shower shows and hides the menu it holds.
            shower.ShowMenu();
            Host.RunFrame();
            shower.HideMenu();
            Assert.True(Host.RunUntil(() => !first.gameObject.activeSelf));

            shower.ShowMenu();
            Host.RunFrame();
            second.Show();
            Host.RunFrame();
            Assert.Equal(2, MenuBase.OpenedMenusCount);
            // HideAll closes both open menus, the one from the shower and the one shown directly.
            MenuBase.HideAll();
            Assert.True(Host.RunUntil(() => !first.gameObject.activeSelf && !second.gameObject.activeSelf));
            Assert.Equal(0, MenuBase.OpenedMenusCount);
        }

        [Fact]
        public void CancelClosesOnlyTheTopmostMenuAndRunsCancelActions()
        {
            var under = Menu("Under");
            var top = Menu("Top");
            new GameObject("Shower").AddComponent<SubmenuShower>().Menu = under;
            int cancels = 0;
            new GameObject("Cancel").AddComponent<OnCancelButtonDown>().Actions.AddListener(() => cancels++);
            under.Show();
            Host.RunFrame();
            top.Show();
            Host.RunFrame();

            // The first Escape leaves the lower menu open and runs the cancel actions once.
            Host.RunFrame(KeyCode.Escape);
            Host.RunFrames(40);
            Assert.True(under.IsOpened);
            Assert.Equal(1, cancels);

            top.Hide();
            Host.RunUntil(() => !top.IsOpened);
            // With the top menu closed, Escape closes the lower one and runs the actions again.
            Host.RunFrame(KeyCode.Escape);
            Assert.True(Host.RunUntil(() => !under.gameObject.activeSelf));
            Assert.Equal(2, cancels);
        }

        [Fact]
        public void TextTyperRevealsLettersThenRaisesTyped()
        {
            var text = new GameObject("Story").AddComponent<Text>();
            text.text = "Hi!";
            int typed = 0;
            text.gameObject.AddComponent<TextTyper>().OnTextTyped.AddListener(() => typed++);

            // Three characters: one frame shows the first letter, five more show all three and
            // raise OnTextTyped once.
            Host.RunFrame();
            Assert.Equal("H", text.text);
            Assert.Equal(0, typed);
            Host.RunFrames(5);
            Assert.Equal("Hi!", text.text);
            Assert.Equal(1, typed);
        }

        [Fact]
        public void SetImageColorTakesHtmlColoursAndIgnoresBadOnes()
        {
            var setter = new GameObject("Panel").AddComponent<SetImageColor>();
            var image = setter.GetComponent<Image>();

            // A leading # with six hex digits sets the colour, each pair over 255, so 0x13 gives
            // 19/255. Without the # or with null the colour is kept, and a colour name such as red
            // is accepted.
            setter.SetColor("#13ABD9");
            Assert.Equal(new Color(0x13 / 255f, 0xAB / 255f, 0xD9 / 255f), image.color);
            setter.SetColor("13ABD9");
            setter.SetColor(null);
            Assert.Equal(new Color(0x13 / 255f, 0xAB / 255f, 0xD9 / 255f), image.color);
            setter.SetColor("red");
            Assert.Equal(new Color(1f, 0f, 0f), image.color);
        }

        [Fact]
        public void RandomVariantsTakeTheVariantsIdentifierAndSprite()
        {
            var moss = new GameObject("Moss").AddComponent<SimpleFloor>();
            moss.Identifier = "moss";
            moss.MainRenderer.sprite = new Sprite { name = "moss" };
            var stone = new GameObject("Stone").AddComponent<SimpleWall>();
            stone.Identifier = "stone";
            var floor = new GameObject("Floor").AddComponent<SimpleRandomFloor>();
            // Each random holder has a single prefab, so its pick is certain. Instantiating the
            // holder yields a copy with that variant's identifier and sprite, and copying the copy
            // keeps them.
            floor.Prefabs = new[] { Host.MakePrefab(moss) };
            var horizontal = new GameObject("Horizontal").AddComponent<SimpleRandomHorizontalWall>();
            horizontal.Prefabs = new[] { Host.MakePrefab(stone) };
            var vertical = new GameObject("Vertical").AddComponent<SimpleRandomVerticalWall>();
            vertical.Prefabs = horizontal.Prefabs;

            var floorCopy = Object.Instantiate(Host.MakePrefab(floor));
            Assert.Equal("moss", floorCopy.Identifier);
            Assert.Equal("moss", floorCopy.MainRenderer.sprite.name);
            Assert.Equal("moss", Object.Instantiate(floorCopy).Identifier);
            var horizontalCopy = Object.Instantiate(Host.MakePrefab(horizontal));
            Assert.Equal("stone", horizontalCopy.Identifier);
            // The same stone prefab gives a horizontal or a vertical wall depending on the holder
            // type.
            Assert.Equal(WallOrientations.Horizontal, horizontalCopy.WallOrientation);
            Assert.Equal(WallOrientations.Vertical, Object.Instantiate(Host.MakePrefab(vertical)).WallOrientation);
        }

        [Fact]
        public void DuplicateUniqueComponentsAreRemoved()
        {
            SceneManager.LoadScene(ThePrincess.Example.DemoGame.LevelScene);
            var field = GameField.Instance;
            var second = new GameObject("Second").AddComponent<GameField>();
            // A second GameField and a copy of the first are both gone after one frame; the ==
            // null checks use Unity's test for destroyed objects, and Instance still points to the
            // first.
            var copy = Object.Instantiate(field);
            Host.RunFrame();

            Assert.True(second == null);
            Assert.True(copy == null);
            Assert.Same(field, GameField.Instance);

            var floor = new GameObject("Floor").AddComponent<SimpleFloor>();
            // The same holds for a second SimpleFloor on one object.
            var duplicate = floor.gameObject.AddComponent<SimpleFloor>();
            Host.RunFrame();
            Assert.True(duplicate == null);
            Assert.Single(floor.gameObject.GetComponents(typeof(SimpleFloor)));
        }

        [Fact]
        public void AccordionAddsItsLayoutAndKeepsItsTransition()
        {
            // Adding an Accordion also adds its layout group, size fitter and toggle group.
            var accordion = new GameObject("Accordion").AddComponent<Accordion>();
            Assert.NotNull(accordion.GetComponent<VerticalLayoutGroup>());
            Assert.NotNull(accordion.GetComponent<ContentSizeFitter>());
            Assert.NotNull(accordion.GetComponent<ToggleGroup>());

            accordion.transition = Accordion.Transition.Tween;
            accordion.transitionDuration = .5f;
            // Transition settings survive Instantiate.
            var copy = Object.Instantiate(accordion);
            Assert.Equal(Accordion.Transition.Tween, copy.transition);
            Assert.Equal(.5f, copy.transitionDuration);
        }

        [Fact]
        public void LinkClicksAreLoggedWithTheLinkName()
        {
            var text = new GameObject("Rules").AddComponent<TextPic>();
            // The link is an anchor tag named rules.
            text.text = "Read the <a href=rules>rules</a> first";
            text.gameObject.AddComponent<testHref>();
            var logs = new List<string>();
            Application.LogCallback log = (message, stackTrace, type) => logs.Add(message);
            // Log messages are collected until the handler is removed, which happens before the
            // assertion so later messages are not counted.
            Application.logMessageReceived += log;

            // OnPointerClick(12) logs the click and OnPointerClick(2) logs nothing; after the
            // object is re-enabled, 12 logs again, making two entries.
            text.OnPointerClick(12);
            text.OnPointerClick(2);
            text.gameObject.SetActive(false);
            text.gameObject.SetActive(true);
            text.OnPointerClick(12);
            Application.logMessageReceived -= log;
            Assert.Equal(new[] { "Click on the rules", "Click on the rules" }, logs);
        }
    }
}
