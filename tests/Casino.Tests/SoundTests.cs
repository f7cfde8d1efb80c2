/*
 * Checks the sound of AudioManager and SceneManager in the simulated engine. One test starts
 * against a Server, logs in as a guest, and moves between a bare "Machine" level registered on the
 * spot and the Lobby. The others stop at Login through BootToLogin, play short clips from Ui.Clip,
 * and advance game time with Game.Wait. They check when pooled Audio objects end, loop or are
 * turned off.
 */
using Assets.Casino.Scripts.Global;
using Host;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
    /// <summary>Sound as the player hears it: background music by level, pooled effects, the click and gold sounds.</summary>
    public class SoundTests
    {
        /// <summary>A start that stays on the Login level: no server is asked.</summary>
        private static void BootToLogin()
        {
            Device.New();
            Game.Boot("http://127.0.0.1:9/gateway");
            // The Login level must be reached within five seconds.
            Assert.True(Game.WaitFor(() => Application.loadedLevelName == "Login", 5f));
        }

        [Fact]
        public void BackgroundMusicPlaysInLoginAndLobbyOnlyAndTheLobbyClearsEffectsLeftPlaying()
        {
            Device.New();
            using (var server = new Server())
            {
                Device.BootToLogin(server);
                Assert.True(AudioManager.Instance.IsBGPlaying());
                Device.LoginAsGuest();
                Assert.True(AudioManager.Instance.IsBGPlaying());

                // Registers an empty level with only a Canvas root, so entering it checks that a
                // level other than Login and Lobby stops the music.
                Engine.RegisterLevel("Machine", () => Ui.Root("Canvas", t => { }));
                SceneManager.Instance.EnterSceneAsync("Machine");
                Assert.True(Game.WaitFor(() => Application.loadedLevelName == "Machine" && !AudioManager.Instance.IsBGPlaying(), 5f));
                AudioClip reels = Ui.Clip("Reels");
                // A looping effect is left playing in the machine level.
                AudioManager.Instance.PlaySoundEffect(reels, true);

                SceneManager.Instance.EnterSceneAsync("Lobby");
                // Entering the lobby restarts the music and stops the effect left looping in the
                // machine level.
                Assert.True(Game.WaitFor(() => AudioManager.Instance.IsBGPlaying(), 5f));
                Assert.Equal("Lobby", Application.loadedLevelName);
                Assert.False(AudioManager.Instance.IsPlaying(reels));

                // With sound off a track asked for by name stays silent; sound on again in the lobby plays it.
                AudioManager.Instance.EnableSoundFX = false;
                // With sound off, a track asked for by name is set but stays silent; turning sound
                // on plays that same track.
                AudioManager.Instance.PlayBG("LobbyTrack");
                Assert.False(AudioManager.Instance.IsBGPlaying());
                AudioManager.Instance.EnableSoundFX = true;
                Assert.True(AudioManager.Instance.IsBGPlaying());
                Assert.Equal("LobbyTrack", AudioManager.Instance.m_AudioMgr.clip.name);
            }
        }

        [Fact]
        public void PooledEffectsPlayOnceOrLoopUntilStoppedAndTheirObjectsGoBackToThePool()
        {
            BootToLogin();
            AudioManager audio = AudioManager.Instance;
            // A clip one second long.
            AudioClip win = Ui.Clip("Win", 1f);
            audio.PlaySoundEffect(win);
            // The pool holds playing objects by clip name.
            Audio player = audio.AliveAudio["Win"];
            Assert.True(player.GetComponent<AudioSource>().isPlaying);
            // 1.2 seconds is past the clip's end, so the sound has ended and its object is turned
            // off.
            Game.Wait(1.2f);
            Assert.False(audio.IsPlaying(win));
            Assert.False(player.gameObject.activeSelf);

            AudioClip reels = Ui.Clip("Reels", 1f);
            audio.PlaySoundEffect(reels, true);
            // The object turned off after the first clip is reused for the next one.
            Assert.Same(player, audio.AliveAudio["Reels"]);
            // Three seconds is well past the one-second clip, so it still plays only because it
            // loops.
            Game.Wait(3f);
            Assert.True(player.GetComponent<AudioSource>().isPlaying);
            audio.StopSoundEffect(reels);
            Assert.False(audio.IsPlaying(reels));
            Assert.False(player.gameObject.activeSelf);
        }

        [Fact]
        public void AButtonPressPlaysTheClickSoundOnceAndTheGoldSoundLoopsThenEnds()
        {
            BootToLogin();
            SceneManager scenes = SceneManager.Instance;
            // A button touch plays the click sound, which has ended 0.3 seconds later.
            Game.Touch("GuestLoginButton");
            Assert.True(scenes.ClickButtonSound.isPlaying);
            Game.Wait(0.3f);
            Assert.False(scenes.ClickButtonSound.isPlaying);

            // With argument 3, the gold sound still loops at 2.5 seconds, and by 3.5 seconds it
            // has given way to the end sound.
            scenes.GeneralGoldIncreaseSound(3);
            Game.Wait(2.5f);
            Assert.True(scenes.GoldIncreaseSound.isPlaying);
            Game.Wait(1f);
            Assert.False(scenes.GoldIncreaseSound.isPlaying);
            Assert.True(scenes.GoldIncreaseEndSound.isPlaying);
        }
    }
}
