/*
 * Drives whole missions through GameScene, Engine and the shared GlobalInfo.MainGameInfo to check
 * setup, briefing, controls, HUD, win and loss flow, pause, navigation and the player behaviours.
 * Each test loads a mission, feeds touch axes or buttons or calls manager handlers, advances
 * simulated time with Engine.RunFrame or GameScene.Wait, then reads flags on Info, active objects,
 * played audio clips, PlayerPrefs and AdManager.Instance.sequences. Because all tests read and
 * write the same static state, their asserted values hold only when tests run one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MissionTests
{
    /// <summary>
    /// One simulated frame of about 0.033 s, used wherever a test needs a single update without
    /// crossing a timed threshold.
    /// </summary>
    const float Frame = 1f / 30f;

    /// <summary>
    /// Every assertion on game state goes through this one static instance, so a value set in one
    /// step stays visible to later steps and later loads in the same test.
    /// </summary>
    static GlobalInfo Info => GlobalInfo.MainGameInfo;

    /// <summary>Loads a mission, skips its briefing and runs one frame.</summary>
    static GameScene Play(int mission)
    {
        // Play reads Info right after this, so it relies on OnSkip ending the paused briefing at
        // once rather than after the 10.5 s wait.
        GameScene scene = GameScene.Load(mission);
        scene.manager.OnSkip();
        // One frame lets the unpaused scene apply its first update before the test starts reading
        // state.
        Engine.RunFrame(Frame);
        return scene;
    }

    /// <summary>
    /// Counts entries, not plays in progress, so a clip that loops or restarts still shows up once
    /// per time the game started it.
    /// </summary>
    static int Played(GameScene scene, AudioClip clip) => scene.audio.played.Count(played => played == clip);

    /// <summary>
    /// Destroys every enemy through a method group, which is the usual way tests here clear a
    /// level.
    /// </summary>
    static void KillAll(GameScene scene) => scene.enemies.ForEach(Object.Destroy);

    // 1. Mission setup
    [Theory]
    [InlineData(0, GlobalInfo.WeaponType.M4, 30, 2, 150f)]
    [InlineData(2, GlobalInfo.WeaponType.Gattling, 500, 0, 120f)]
    [InlineData(7, GlobalInfo.WeaponType.M4, 5, 0, 90f)]
    [InlineData(12, GlobalInfo.WeaponType.Gattling, 500, 0, 180f)]
    public void MissionSetupSetsWeaponAmmoTimeAndShowsTheLevel(int mission, GlobalInfo.WeaponType weapon, int bullets, int grenades, float time)
    {
        GameScene scene = GameScene.Load(mission);
        // Compared as one tuple so a failure shows all four starting values together.
        Assert.Equal((weapon, bullets, grenades, time), (Info.currentWeaponType, Info.currentBulletCount, Info.currentGrenadeCount, Info.gameTime));
        Assert.True(scene.manager.levelMembers[mission].activeSelf);
        Assert.True(scene.manager.missionObjectiveLabels[mission].activeSelf);
        // The briefing is still pending after Load, so the game stays paused until it ends or is
        // skipped.
        Assert.True(Info.pauseFlag);
    }

    [Fact]
    public void VehicleAndHelicopterMissionsMoveTheCameraOffTheCharacter()
    {
        // Mission 1 detaches the camera and hands it to VehicleCamera while the on-foot character
        // is turned off.
        GameScene scene = GameScene.Load(1);
        Assert.Null(scene.camera.transform.parent);
        Assert.True(scene.camera.GetComponent<VehicleCamera>().enabled);
        Assert.False(scene.character.gameObject.activeSelf);

        // Mission 12 instead parents the camera to the helicopter mount and turns off the on-foot
        // camera handler.
        scene = GameScene.Load(12);
        Assert.Same(scene.manager.heliCamPos, scene.camera.transform.parent);
        Assert.False(scene.manager.cameraHandler.activeSelf);
    }

    // 2. Briefing
    [Fact]
    public void BriefingStartsPlayAfterTenAndAHalfSeconds()
    {
        GameScene scene = GameScene.Load(0);
        // 10.4 s is just short of the briefing length, so play must still be paused with the
        // briefing shown.
        GameScene.Wait(10.4f);
        Assert.True(Info.pauseFlag);
        Assert.True(scene.manager.missionBriefingsUI[0].activeSelf);
        // Another 0.2 s brings the total to 10.6 s, past the 10.5 s point where play should begin
        // and the on-foot controls turn on.
        GameScene.Wait(0.2f);
        Assert.False(Info.pauseFlag);
        Assert.False(scene.manager.missionBriefingsUI[0].activeSelf);
        Assert.True(scene.manager.mainUIPanel.activeSelf);
        Assert.True(scene.character.GetComponent<com.ootii.AI.Controllers.AdventureController>().enabled);
        Assert.True(scene.manager.cameraHandler.GetComponent<com.ootii.Cameras.AdventureRig>().enabled);
    }

    [Fact]
    public void SkipStartsPlayAtOnceAndStopsTheBriefing()
    {
        GameScene scene = Play(3);
        Assert.False(Info.pauseFlag);
        Assert.True(scene.manager.mainUIPanel.activeSelf);
        // Pausing after a skip and waiting 11 s checks the briefing timer was stopped; had it kept
        // running it would have unpaused play at 10.5 s.
        scene.manager.OnPauseButtonClicked();
        GameScene.Wait(11f);
        Assert.True(Info.pauseFlag);
    }

    // 3. Look and move
    [Fact]
    public void LookMovesTheCrosshairBySensitivityWithinTheScreen()
    {
        GameScene scene = GameScene.Load(0);
        // Set before OnSkip so the value is in place before the first look update reads it.
        PlayerPrefs.SetFloat("Sensitivity", 6f);
        scene.manager.OnSkip();
        scene.touch.SetAxis("Mouse X", 10f);
        scene.touch.SetAxis("Mouse Y", 5f);
        Engine.RunFrame(0.1f);
        // The test expects x to move by axis × sensitivity × frame time, 10 × 6 × 0.1 = 6,
        // reaching 646.
        Assert.Equal(646f, Info.crossHair_Pos.x, 3);
        Assert.Equal(125f, Info.crossHair_Pos.y, 3);
        // Huge inputs check the clamp: the crosshair must stop at the screen edge at (1280, 0)
        // instead of running past it.
        scene.touch.SetAxis("Mouse X", 100000f);
        scene.touch.SetAxis("Mouse Y", 100000f);
        Engine.RunFrame(0.1f);
        Assert.Equal((1280f, 0f), (Info.crossHair_Pos.x, Info.crossHair_Pos.y));
    }

    [Fact]
    public void TankMissionsScaleTheSensitivityByFifty()
    {
        GameScene scene = GameScene.Load(8);
        PlayerPrefs.SetFloat("Sensitivity", 2f);
        scene.manager.OnSkip();
        scene.touch.SetAxis("Mouse X", 1f);
        Engine.RunFrame(0.1f);
        // Tank missions multiply the look step by 50: 1 × 2 × 50 × 0.1 = 10, which the test
        // expects to reach 650.
        Assert.Equal(650f, Info.crossHair_Pos.x, 3);
    }

    [Fact]
    public void MovingPlaysTheRunningSoundOnFootOnly()
    {
        GameScene scene = Play(0);
        scene.touch.SetAxis("Vertical", 1f);
        Engine.RunFrame(Frame);
        Assert.True(scene.audio.isPlaying);
        Assert.Equal(1, Played(scene, scene.manager.human_running_Sound));
        // Strafing while still moving forward must keep the running sound going.
        scene.touch.SetAxis("Horizontal", -1f);
        Engine.RunFrame(Frame);
        Assert.True(scene.audio.isPlaying);
        scene.touch.SetAxis("Vertical", 0f);
        scene.touch.SetAxis("Horizontal", 0f);
        Engine.RunFrame(Frame);
        // With both axes back at zero the running sound has to stop.
        Assert.False(scene.audio.isPlaying);

        scene = Play(2);
        scene.touch.SetAxis("Vertical", 1f);
        Engine.RunFrame(Frame);
        // Mission 2 uses the gattling, so forward input there must not start the on-foot running
        // sound.
        Assert.Equal(0, Played(scene, scene.manager.human_running_Sound));
    }

    // 4. Aim
    [Fact]
    public void AimTogglesAndIsRefusedWhereItHasNoPlace()
    {
        GameScene scene = Play(0);
        scene.manager.OnAimPressed();
        Assert.True(Info.aimFlag && scene.manager.aimSprite.activeSelf);
        scene.manager.OnAimPressed();
        // A second press toggles aim off and hides the sprite again.
        Assert.False(Info.aimFlag || scene.manager.aimSprite.activeSelf);
        Info.sitFlag = true;
        scene.manager.OnAimPressed();
        Assert.False(Info.aimFlag);

        // These missions have no aiming at all, so the press must leave aimFlag false.
        foreach (int mission in new[] { 4, 5, 7, 8, 9, 13 })
        {
            Play(mission).manager.OnAimPressed();
            Assert.False(Info.aimFlag);
        }
    }

    [Fact]
    public void AimSpriteIsRedOverAnEnemyOnly()
    {
        GameScene scene = Play(0);
        // While enemies[0] exists the red channel reads 0.8.
        Assert.Equal(0.8f, scene.manager.aimSprite.GetComponent<UISprite>().color.r);
        Object.Destroy(scene.enemies[0]);
        Engine.RunFrame(Frame);
        // Once enemies[0] is gone, the green channel reads 1.
        Assert.Equal(1f, scene.manager.aimSprite.GetComponent<UISprite>().color.g);
    }

    // 5. Fire
    [Fact]
    public void HoldingFireSpendsARoundEachShotRangeWithItsSound()
    {
        // Mission 6 starts with 35 rounds, so each shot shows as one fewer from 35.
        GameScene scene = Play(6);
        scene.touch.PressButton("FireButton");
        GameScene.Wait(0.3f);
        // After 0.3 s of holding, one round is spent; after 0.6 s, two are spent, each with its
        // single-shot sound.
        Assert.Equal(34, Info.currentBulletCount);
        GameScene.Wait(0.3f);
        Assert.Equal(33, Info.currentBulletCount);
        Assert.Equal(2, Played(scene, scene.manager.human_ak47_singleShot));
        scene.touch.ReleaseButton("FireButton");
        // Once the button is released, no more rounds may be spent however long the test waits.
        GameScene.Wait(0.6f);
        Assert.Equal(33, Info.currentBulletCount);
    }

    [Fact]
    public void AnEmptyMagazineRefillsAndSetsReloading()
    {
        GameScene scene = Play(0);
        scene.touch.PressButton("FireButton");
        Engine.RunFrame(Frame);
        // Emptying the magazine mid-fire is what should trigger the automatic refill to the M4's
        // 30 rounds.
        Info.currentBulletCount = 0;
        GameScene.Wait(0.3f);
        Assert.Equal(30, Info.currentBulletCount);
        Assert.True(Info.reloading);
        Assert.False(Info.shotPeriod);
        Assert.Equal(1, Played(scene, scene.manager.human_reloading));
    }

    [Fact]
    public void AShotOnATaggedSurfaceSpawnsItsImpact()
    {
        GameScene scene = Play(3);
        // The enemy is removed so the shot reaches the tagged surface rather than the enemy.
        Object.Destroy(scene.enemies[0]);
        scene.touch.PressButton("FireButton");
        GameScene.Wait(0.3f);
        Assert.Single(Engine.objects, gameObject => gameObject.name == "concreteImpactParticle(Clone)");
        // The hit point's depth shows the ray stopped at the surface 25 units away.
        Assert.Equal(25f, Info.targetPos.z, 3);
    }

    /// <summary>
    /// A test-only receiver; being private, OnDamage can only be reached by name, as Unity's
    /// message dispatch does, and count records how many hits arrived.
    /// </summary>
    class Hits : MonoBehaviour
    {
        public int count;

        void OnDamage(Vector3 point) => count++;
    }

    [Fact]
    public void AShotOnAnEnemyDamagesItOncePerRound()
    {
        GameScene scene = Play(12);
        GameObject target = Engine.objects.Single(gameObject => gameObject.name == "wall");
        // Tagging the wall as an enemy makes the game treat it as one, so Hits can count the
        // damage calls.
        target.tag = "AIPlayer";
        Hits hits = target.AddComponent<Hits>();
        scene.touch.PressButton("FireButton");
        GameScene.Wait(0.3f);
        // Exactly one call in 0.3 s shows damage is dealt once per round, not once per frame of
        // contact.
        Assert.Equal(1, hits.count);
    }

    [Fact]
    public void TankShotsWaitForReadyToShot()
    {
        GameScene scene = Play(7);
        GameScene.Wait(0.3f);
        // The tank gun becomes ready on its own within 0.3 s of play starting.
        Assert.True(Info.readyToShot);
        scene.touch.PressButton("FireButton");
        Engine.RunFrame(Frame);
        // A shot clears readyToShot, so a second press in this window must not start another shot.
        Assert.False(Info.readyToShot);
        scene.touch.PressButton("FireButton");
        GameScene.Wait(0.5f);
        Assert.False(Info.shotPeriod);
        // The tank's starting 5 rounds are still 5 after both presses.
        Assert.Equal(5, Info.currentBulletCount);
        // With no rounds left and aim toggled, a press must not open a shot period.
        Info.currentBulletCount = 0;
        scene.manager.OnAimPressed();
        GameScene.Wait(0.3f);
        scene.touch.PressButton("FireButton");
        Engine.RunFrame(Frame);
        Assert.False(Info.shotPeriod);
    }

    // 6. Reload, grenade, melee, sit and switch weapon
    [Fact]
    public void ReloadFillsTheMagazineUnlessFullFiringOrNotReloadable()
    {
        GameScene scene = Play(0);
        // A full magazine refuses reload, so reloading stays false.
        scene.manager.OnReloadButtonPressed();
        Assert.False(Info.reloading);
        Info.currentBulletCount = 12;
        // While a shot period is open, reload is refused and the 12 rounds stay as they are.
        Info.shotPeriod = true;
        scene.manager.OnReloadButtonPressed();
        Assert.Equal(12, Info.currentBulletCount);
        Info.shotPeriod = false;
        scene.manager.OnReloadButtonPressed();
        // With firing over, reload fills back to 30 and plays its sound once.
        Assert.Equal(30, Info.currentBulletCount);
        Assert.True(Info.reloading);
        Assert.Equal(1, Played(scene, scene.manager.human_reloading));

        Play(2);
        // 100 rounds out of the gattling's 500 must stay at 100 after the reload press.
        Info.currentBulletCount = 100;
        scene.manager.OnReloadButtonPressed();
        Assert.Equal(100, Info.currentBulletCount);
    }

    [Fact]
    public void GrenadesAreCountedAndRefusedWhenNoneAreLeftOrSitting()
    {
        GameScene scene = Play(0);
        Info.sitFlag = true;
        scene.manager.OnGrenadeThrow();
        // Sitting refuses the throw, so the starting 2 grenades are kept.
        Assert.Equal(2, Info.currentGrenadeCount);
        Info.sitFlag = false;
        scene.manager.OnGrenadeThrow();
        scene.manager.OnGrenadeThrow();
        scene.manager.OnGrenadeThrow();
        // Three throws from 2 end at 0, so the third is refused rather than going negative.
        Assert.Equal(0, Info.currentGrenadeCount);
        Assert.True(Info.aimFlag);
    }

    [Fact]
    public void MeleeStrikesAnEnemyInReachAndIsRefusedWhileReloading()
    {
        GameScene scene = Play(0);
        scene.manager.OnMeleeAttacking();
        // enemies[1] is in reach at the start, so the first strike plays the melee sound.
        Assert.Equal(1, Played(scene, scene.manager.human_meleeAttacking));
        Object.Destroy(scene.enemies[1]);
        scene.manager.OnMeleeAttacking();
        // With that enemy destroyed, a second strike plays no further sound and the count stays 1.
        Assert.Equal(1, Played(scene, scene.manager.human_meleeAttacking));
        Info.reloading = true;
        Info.aimFlag = false;
        scene.manager.OnMeleeAttacking();
        // While reloading, melee is refused and leaves aimFlag unchanged.
        Assert.False(Info.aimFlag);
    }

    [Fact]
    public void SitDropsAimAndFireAndIsRefusedWhileReloading()
    {
        GameScene scene = Play(0);
        scene.touch.PressButton("FireButton");
        Engine.RunFrame(Frame);
        scene.manager.OnSitPressed();
        // Sitting ends both aim and the open shot period started by the held fire button.
        Assert.False(Info.aimFlag || Info.shotPeriod);
        scene.manager.OnAimPressed();
        Info.reloading = true;
        scene.manager.OnSitPressed();
        // While reloading, sit is refused and the aim just turned on stays on.
        Assert.True(Info.aimFlag);
    }

    [Fact]
    public void SwitchSwapsRiflesWithAFullMagazineOnceUntilCleared()
    {
        GameScene scene = Play(0);
        Info.currentBulletCount = 3;
        scene.manager.OnSwitchWeapon();
        // Switching from an M4 holding 3 rounds gives the Ak47 with a full 35.
        Assert.Equal((GlobalInfo.WeaponType.Ak47, 35), (Info.currentWeaponType, Info.currentBulletCount));
        scene.manager.OnSwitchWeapon();
        // switchWeapon stays set after a switch, so a second switch is refused until it is
        // cleared.
        Assert.Equal(GlobalInfo.WeaponType.Ak47, Info.currentWeaponType);
        Info.switchWeapon = false;
        scene.manager.OnSwitchWeapon();
        Assert.Equal((GlobalInfo.WeaponType.M4, 30), (Info.currentWeaponType, Info.currentBulletCount));
    }

    // 7. HUD
    [Fact]
    public void HudLabelsShowAmmoGrenadesHealthAndTime()
    {
        GameScene scene = Play(0);
        Info.health = 75f;
        Engine.RunFrame(Frame);
        // Two frames of 1/30 s leave about 149.93 of 150 s, shown as "149", so the time label
        // drops the fraction.
        Assert.Equal(("30/30", "2/2", "149"), (scene.manager.bulletAmmo_Label.text, scene.manager.grenadeAmmo_Label.text, scene.manager.time_Label.text));
        // Health 75 gives a bar of 0.75, health over 100.
        Assert.Equal(0.75f, scene.manager.healthBar.value, 3);

        scene = Play(6);
        Assert.Equal(("35/35", "1/3"), (scene.manager.bulletAmmo_Label.text, scene.manager.grenadeAmmo_Label.text));
        scene = Play(2);
        Assert.Equal("500/500", scene.manager.bulletAmmo_Label.text);
        scene = Play(13);
        // Mission 13 shows no ammo or grenade text at all.
        Assert.Equal(("", ""), (scene.manager.bulletAmmo_Label.text, scene.manager.grenadeAmmo_Label.text));
    }

    // 8. Level cleared
    [Fact]
    public void ClearingTheLevelShowsTheClearPanelAndMovesToTheNextMission()
    {
        GameScene scene = Play(10);
        KillAll(scene);
        // 1.1 s after the last enemy dies the objective label and success sound appear and play
        // pauses, but the clear panel waits.
        GameScene.Wait(1.1f);
        Assert.True(scene.manager.objectiveCompleteLabel.activeSelf);
        Assert.True(Info.pauseFlag);
        Assert.Equal(1, Played(scene, scene.manager.levelSuccess));
        Assert.False(scene.manager.clearPanel.activeSelf);
        // After 3 s more the clear panel shows, currentMission moves on to 11 and ad sequence 3 is
        // requested once.
        GameScene.Wait(3f);
        Assert.True(scene.manager.clearPanel.activeSelf);
        Assert.Equal(11, Info.currentMission);
        Assert.Equal(new[] { 3 }, AdManager.Instance.sequences);
    }

    [Fact]
    public void OnFootObjectivesOnlyShowTheFinalObjective()
    {
        GameScene scene = Play(0);
        KillAll(scene);
        GameScene.Wait(1.1f);
        Assert.True(scene.manager.objectiveCompleteLabel.activeSelf && scene.manager.level1_finalObjective.activeSelf);
        // On-foot mission 0 shows its final objective without pausing play.
        Assert.False(Info.pauseFlag);
    }

    [Fact]
    public void ClearingTheLastMissionShowsComingSoon()
    {
        GameScene scene = Play(14);
        // Setting the flag directly stands in for clearing mission 14's objective.
        Info.levelComplete = true;
        // 4.2 s covers both clear delays; mission 14 shows coming soon in place of the clear
        // panel, keeps currentMission at 14 and requests no ad.
        GameScene.Wait(4.2f);
        Assert.True(scene.manager.comingSoonPanel.activeSelf);
        Assert.False(scene.manager.clearPanel.activeSelf);
        Assert.Equal(14, Info.currentMission);
        Assert.Empty(AdManager.Instance.sequences);
    }

    // 9. Level failed
    [Fact]
    public void TimeRunsOutAtOneSecondLeft()
    {
        GameScene scene = Play(3);
        // After the first 1.05 s about 1.05 s remain, still above one second, so the level has not
        // failed.
        Info.gameTime = 2.1f;
        GameScene.Wait(1.05f);
        Assert.False(Info.levelFail);
        // The second 1.05 s takes the time below one second, failing the level, pausing play and
        // playing the failure sound once.
        GameScene.Wait(1.05f);
        Assert.True(Info.levelFail && Info.pauseFlag);
        Assert.True(scene.manager.level_Fails_no_Time.gameObject.activeSelf);
        Assert.Equal(1, Played(scene, scene.manager.levelFailure));
        Assert.False(scene.manager.failPanel.activeSelf);
        // The fail panel appears only after a further 3 s, with ad sequence 3.
        GameScene.Wait(3f);
        Assert.True(scene.manager.failPanel.activeSelf);
        Assert.Equal(new[] { 3 }, AdManager.Instance.sequences);
    }

    [Fact]
    public void RunningOutOfHealthFailsTheLevel()
    {
        GameScene scene = Play(3);
        Info.health = 0f;
        GameScene.Wait(1.05f);
        Assert.True(scene.manager.level_Fails_no_Health.gameObject.activeSelf);
        // Zero health turns the character off and shows the no-health message before the panel.
        Assert.False(scene.character.gameObject.activeSelf);
        GameScene.Wait(3f);
        Assert.Equal(1, Played(scene, scene.manager.levelFailure));
        Assert.True(scene.manager.failPanel.activeSelf);
    }

    // 10. Pause and resume
    [Fact]
    public void PauseShowsTheSensitivityAndResumeSavesIt()
    {
        GameScene scene = Play(0);
        PlayerPrefs.SetFloat("Sensitivity", 5f);
        scene.manager.OnPauseButtonClicked();
        UnityEngine.UI.Slider slider = scene.manager.pausePanel[1].GetComponent<UnityEngine.UI.Slider>();
        // A stored sensitivity of 5 shows as 0.5 on the slider, one tenth of the stored value.
        Assert.Equal(0.5f, slider.value);
        Assert.True(Info.pauseFlag && scene.manager.pausePanel[0].activeSelf);
        Assert.Equal(new[] { 2 }, AdManager.Instance.sequences);
        slider.value = 0.8f;
        scene.manager.OnResumeButtonClicked();
        // Resume stores the slider value back times ten: 0.8 becomes 8.
        Assert.Equal(8f, PlayerPrefs.GetFloat("Sensitivity"));
        // Play is still paused 0.4 s after resume and running again by 0.6 s.
        GameScene.Wait(0.4f);
        Assert.True(Info.pauseFlag);
        GameScene.Wait(0.2f);
        Assert.False(Info.pauseFlag || scene.manager.pausePanel[0].activeSelf);
        Assert.True(scene.manager.mainUIPanel.activeSelf);
    }

    // 11. Main menu, replay and next
    [Fact]
    public void MenuReplayAndNextLoadTheirLevelsAndRaiseMaxLevels()
    {
        GameScene scene = Play(4);
        PlayerPrefs.SetInt("MaxLevels", 6);
        scene.manager.OnMainMenuButtonPressed();
        // Main menu requests scene 1 and leaves MaxLevels at the 6 set before.
        Assert.Equal((1, 6), (Application.requestedLevel, PlayerPrefs.GetInt("MaxLevels")));

        scene = Play(4);
        // Next from mission 4 requests scene 2, and MaxLevels reads 4 afterwards.
        scene.manager.OnNextLevelPressed();
        Assert.Equal((2, 4), (Application.requestedLevel, PlayerPrefs.GetInt("MaxLevels")));

        scene = Play(10);
        KillAll(scene);
        // 4.2 s covers the clear delays, so currentMission has already moved to 11 before replay
        // is pressed.
        GameScene.Wait(4.2f);
        scene.manager.OnReplayButtonPressed();
        Assert.Equal((2, 10, 11), (Application.requestedLevel, Info.currentMission, PlayerPrefs.GetInt("MaxLevels")));
    }

    // 12. Tank crosshair
    [Fact]
    public void TheTankCrosshairIsDrawnInTheTankMissionsOnly()
    {
        Play(8);
        // Mission 8 draws exactly one tank crosshair, 128 wide starting at 576, so its centre sits
        // at x 640.
        Assert.Equal(new Rect(576f, 64f, 128f, 128f), Assert.Single(GUI.drawn));
        Play(6);
        // Mission 6 is not a tank mission, so nothing is drawn.
        Assert.Empty(GUI.drawn);
    }

    // 13. Level3PlayerBehaviour
    [Fact]
    public void DamageLowersHealthShowsBloodAndShakesTheCamera()
    {
        GameScene scene = Play(2);
        Level3PlayerBehaviour player = scene.character.GetComponent<Level3PlayerBehaviour>();
        Vector3 rest = scene.camera.transform.position;
        player.OnDamage(30f);
        Engine.RunFrame(Frame);
        // Health starts at 100, so a 30 hit leaves 70.
        Assert.Equal(70f, Info.health);
        Assert.False(player.mainBlood.activeSelf);
        // The first hit shows the noise splat and one HD splat but not the main blood.
        Assert.True(player.noiseSplat.activeSelf && player.hdBloodSplat.Count(splat => splat.activeSelf) == 1);
        Assert.NotEqual(rest, scene.camera.transform.position);
        // The shake ends within 0.5 s and the camera returns exactly to its rest position.
        GameScene.Wait(0.5f);
        Assert.Equal(rest, scene.camera.transform.position);
        player.OnDamage(30f);
        // A second hit, leaving 40, brings on the main blood.
        Assert.True(player.mainBlood.activeSelf);
        GameScene.Wait(3.1f);
        // The noise splat clears within 3.1 s of the last hit.
        Assert.False(player.noiseSplat.activeSelf);
    }

    [Fact]
    public void TheCameraDoesNotShakeInMissionEleven()
    {
        GameScene scene = Play(11);
        Vector3 rest = scene.camera.transform.position;
        scene.character.GetComponent<Level3PlayerBehaviour>().OnDamage(10f);
        Engine.RunFrame(Frame);
        // Mission 11 takes the damage without moving the camera.
        Assert.Equal(rest, scene.camera.transform.position);
    }

    [Fact]
    public void DeathBlowsUpAndLaterHitsOrPausedHitsAreIgnored()
    {
        GameScene scene = Play(2);
        Level3PlayerBehaviour player = scene.character.GetComponent<Level3PlayerBehaviour>();
        Info.pauseFlag = true;
        player.OnDamage(50f);
        // Hits while paused are ignored, so health stays at 100.
        Assert.Equal(100f, Info.health);
        Info.pauseFlag = false;
        player.OnDamage(100f);
        Assert.True(player.explosion.activeSelf && player.flame.activeSelf);
        // A fatal hit shows explosion and flame and adds a Rigidbody to the character.
        Assert.NotNull(scene.character.GetComponent<Rigidbody>());
        player.OnDamage(10f);
        // Hits after death are ignored, so health stays at 0 instead of going negative.
        Assert.Equal(0f, Info.health);
    }

    [Fact]
    public void TheGunnerAnimatesAndDropsCartridgesWhileFiring()
    {
        GameScene scene = Play(2);
        scene.touch.PressButton("FireButton");
        Engine.RunFrame(Frame);
        Assert.True(scene.character.GetComponent<Animator>().enabled);
        GameScene.Wait(0.5f);
        // Two cartridges drop in 0.5 s of firing, with one gattling sound.
        Assert.Equal(2, Engine.objects.Count(gameObject => gameObject.name == "mgCatridge(Clone)"));
        Assert.Equal(1, Played(scene, scene.manager.human_gattlingSound));
        scene.touch.ReleaseButton("FireButton");
        GameScene.Wait(0.5f);
        Assert.False(scene.character.GetComponent<Animator>().enabled);
        // After release the animator stops and the cartridge count stays at 2.
        Assert.Equal(2, Engine.objects.Count(gameObject => gameObject.name == "mgCatridge(Clone)"));
    }

    // 14. MountainRotationBehaviour
    [Fact]
    public void TheMountainStopsWhilePaused()
    {
        GameScene scene = Play(0);
        Assert.True(scene.mountain.enabled);
        scene.manager.OnPauseButtonClicked();
        Engine.RunFrame(Frame);
        // Pausing turns the mountain's rotation component off on the next frame.
        Assert.False(scene.mountain.enabled);
        scene.manager.OnResumeButtonClicked();
        // 0.6 s after resume covers the unpause delay, turning the rotation back on.
        GameScene.Wait(0.6f);
        Assert.True(scene.mountain.enabled);
    }
}
