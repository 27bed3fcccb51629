// The engine's part for one mission: it loads the scene, then turns each typed command into the
// touches and button presses that the scripts answer, runs a frame and prints the scene's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Printed whenever a line is unknown or has the wrong count of numbers.
const string commands = "commands: wait S | fire | release | look X Y | move V H | skip | aim | sit | reload | grenade | melee"
    + " | switch | pause | resume | slider V | menu | replay | next | label | logo | kill | hit N";

// The first argument picks the mission, 0 without one; a non-number makes int.Parse throw.
GameScene scene = GameScene.Load(args.Length > 0 ? int.Parse(args[0]) : 0);
GameManager manager = scene.manager;
// Commands without numbers. Most call the manager's handlers as the UI buttons would; fire and
// release go through the touch controller, which reports them only in the one frame run right
// after the command.
Dictionary<string, Action> buttons = new Dictionary<string, Action>
{
    ["skip"] = manager.OnSkip, ["aim"] = manager.OnAimPressed, ["sit"] = manager.OnSitPressed,
    ["reload"] = manager.OnReloadButtonPressed, ["grenade"] = manager.OnGrenadeThrow, ["melee"] = manager.OnMeleeAttacking,
    ["switch"] = manager.OnSwitchWeapon, ["pause"] = manager.OnPauseButtonClicked, ["resume"] = manager.OnResumeButtonClicked,
    ["menu"] = manager.OnMainMenuButtonPressed, ["replay"] = manager.OnReplayButtonPressed, ["next"] = manager.OnNextLevelPressed,
    // The objective label's animation and the finish logo call these when they end.
    ["label"] = manager.OnObjectiveLabelActionFinished, ["logo"] = manager.OnMissionFinishLogo,
    ["fire"] = () => scene.touch.PressButton("FireButton"), ["release"] = () => scene.touch.ReleaseButton("FireButton"),
    ["kill"] = () => { if (scene.enemies.Count > 0) { UnityEngine.Object.Destroy(scene.enemies[0]); scene.enemies.RemoveAt(0); } },
};
// Commands with numbers. Axes set by look and move keep their value until set again, so a move
// goes on in every later frame.
Dictionary<string, Action<float[]>> settings = new Dictionary<string, Action<float[]>>
{
    ["wait"] = v => GameScene.Wait(v[0]),
    ["look"] = v => { scene.touch.SetAxis("Mouse X", v[0]); scene.touch.SetAxis("Mouse Y", v[1]); },
    ["move"] = v => { scene.touch.SetAxis("Vertical", v[0]); scene.touch.SetAxis("Horizontal", v[1]); },
    ["slider"] = v => manager.pausePanel[1].GetComponent<UnityEngine.UI.Slider>().value = v[0],
    ["hit"] = v => scene.character.gameObject.SendMessage("OnDamage", v[0], SendMessageOptions.DontRequireReceiver),
};

string line;
// Stops when a script asks for a level through Application.LoadLevel or when input ends.
while (Application.requestedLevel < 0 && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // A word that is not a number becomes NaN, so the check below rejects the line instead of
    // passing a bad value on.
    float[] values = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : float.NaN).ToArray();
    string name = words.Length > 0 ? words[0] : "";
    // Numbers each command needs: 2 for look and move, 1 for other settings, 0 for buttons, -1 if
    // unknown. "wait 2" gives one number and passes; "fire 1" or an empty line prints the list.
    int wanted = name == "look" || name == "move" ? 2 : settings.ContainsKey(name) ? 1 : buttons.ContainsKey(name) ? 0 : -1;
    if (wanted < 0 || values.Length != wanted || values.Any(float.IsNaN))
    {
        Console.WriteLine(commands);
        continue;
    }
    if (buttons.TryGetValue(name, out Action press))
    {
        press();
    }
    else
    {
        settings[name](values);
    }
    // wait runs its own frames, so "wait 0" runs none; every other command runs one frame for the
    // scripts to answer.
    if (name != "wait")
    {
        Engine.RunFrame(1f / 30f);
    }
    Console.WriteLine(Status());
}
if (Application.requestedLevel >= 0)
{
    Console.WriteLine($"load level {Application.requestedLevel}, mission {GlobalInfo.MainGameInfo.currentMission}");
}

// One line of state after each command; sounds and ads are cleared once read, so each line shows
// only what that command caused.
string Status()
{
    GlobalInfo info = GlobalInfo.MainGameInfo;
    // A panel counts as shown by its own active flag, whatever its parent's state.
    var shown = new (string name, GameObject panel)[]
    {
        ("briefing", manager.missionBriefingsUI[scene.mission]), ("main UI", manager.mainUIPanel), ("pause", manager.pausePanel[0]),
        ("clear", manager.clearPanel), ("fail", manager.failPanel), ("coming soon", manager.comingSoonPanel),
        ("objective complete", manager.objectiveCompleteLabel), ("out of time", manager.level_Fails_no_Time.gameObject),
        ("out of health", manager.level_Fails_no_Health.gameObject),
    }.Where(item => item.panel.activeSelf).Select(item => item.name);
    string sounds = scene.audio.played.Count > 0 ? string.Join(" ", scene.audio.played.Select(clip => clip.name)) : "-";
    string ads = AdManager.Instance.sequences.Count > 0 ? string.Join(" ", AdManager.Instance.sequences) : "-";
    scene.audio.played.Clear();
    AdManager.Instance.sequences.Clear();
    // enemies counts the mission member's children: a destroyed enemy is unparented at once, so
    // kill lowers it; impacts counts the live clones of the impact prefabs.
    return string.Format(CultureInfo.InvariantCulture,
        "time {0} | ammo {1} | grenades {2} | health {3:0.##} | {4} | aim {5} | crosshair {6} | shown: {7} | enemies {8} | impacts {9}"
        + " | sounds: {10} | ads: {11} | drawn: {12} | Sensitivity {13:0.##} MaxLevels {14}",
        manager.time_Label.text, manager.bulletAmmo_Label.text, manager.grenadeAmmo_Label.text, manager.healthBar.value,
        info.currentWeaponType, info.aimFlag ? "on" : "off", info.crossHair_Pos, string.Join(", ", shown),
        manager.levelMembers[scene.mission].transform.childCount,
        Engine.objects.Count(gameObject => gameObject.name.EndsWith("ImpactParticle(Clone)")),
        sounds, ads, GUI.drawn.Count > 0 ? GUI.drawn[0].ToString() : "-",
        PlayerPrefs.GetFloat("Sensitivity"), PlayerPrefs.GetInt("MaxLevels"));
}
