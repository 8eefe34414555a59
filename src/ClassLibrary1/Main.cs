/*
 * Runs a single heist mission as a GTA script. A configurable key starts it, and the Tick handler
 * then moves one integer step counter, missionindex, through a fixed sequence of stages. Each
 * stage either checks a condition every frame (player distance, a control press, a
 * synchronized-scene phase, deaths) or does its spawning and animation setup once and advances.
 * Later stages read the props, peds, cameras, blips and scene handles that earlier stages stored
 * in fields, so the stages depend on running in order. Two side flags, DoorLock with doorIndex and
 * rsgActive, add per-tick work before the step switch, and the last stage pays MoneyAmount and
 * clears missionactive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using GTA.Math;

namespace Test
{
    /// <summary>
    /// Derives from Script, so the constructor runs once when the script loads and wires the Tick
    /// and KeyDown handlers. All mission progress lives in the instance fields below, which both
    /// handlers share.
    /// </summary>
    public class Main : Script
    {
        Prop container2Prop;
        Prop lockProp;
        Prop grinderProp;
        /// <summary>
        /// Handle of the container-opening synchronized scene. Step 80 creates it and steps 81 and
        /// 82 poll its phase.
        /// </summary>
        int SceneID2;
        Model duffleBag2Model;
        Prop duffleBag2Prop;
        Prop containerProp;
        
        /// <summary>
        /// When true, the top of every tick runs the door handling. doorIndex chooses the action: 0
        /// pins the door props in place and 10 unfreezes them. Any other value, including the
        /// initial -1, does nothing.
        /// </summary>
        bool DoorLock = false;
        int doorIndex = -1;
        /// <summary>
        /// Serves only as the bound compared against the loop counter in step 30.
        /// </summary>
        int loadingIndex = 100;
        /// <summary>
        /// Each prop found near the store door is compared against this model to pick out the door
        /// itself.
        /// </summary>
        Model doorModel = new Model("v_ilev_epsstoredoor");

        /// <summary>
        /// Read once, when the script instance is constructed. Every stage then uses this same Ped
        /// reference for the player's position, heading, tasks and relationship group.
        /// </summary>
        Ped plrChar = Game.Player.Character;

        Ped storeGoon1;
        Ped storeGoon2;
        /// <summary>
        /// Relationship group created in step 60 but assigned to the two store peds only in step
        /// 65.
        /// </summary>
        int storeGoonsRG;
        /// <summary>
        /// smokeFx1 also acts as the "not started" marker: while it is 0, step 61 starts both
        /// looped effects, and step 61 sets it back to 0 after stopping them.
        /// </summary>
        int smokeFx1;
        int smokeFx2;

        /// <summary>
        /// Group that step 66 assigns to the gang peds. While rsgActive is true, the tick
        /// re-applies Hate between it and the player's group on every frame.
        /// </summary>
        int armRSG;

        bool rsgActive = false;
        /// <summary>
        /// Filled in step 65 with the spawned gang vehicles and peds, then read by steps 66, 70, 80
        /// and 82. Step 65 clears both lists first.
        /// </summary>
        List<Vehicle> armVL = new List<Vehicle>();
        List<Ped> armList = new List<Ped>();
        Blip armenianBlip;
        /// <summary>
        /// Target for the gang blip and centre of the 60-unit arrival check in step 66.
        /// </summary>
        Vector3 armenianLocation = new Vector3(-226.094f, -2647.082f, 6.000292f);

        Blip missionBlip;

        /// <summary>
        /// missionactive gates all tick work. missionindex is the current stage, with -1 when idle;
        /// each case sets the next value itself.
        /// </summary>
        bool missionactive = false;
        int missionindex = -1;

        Camera coverCamera;
        Camera bombCamera;
        Vector3 bombPos;
        Model bombModel;
        Prop[] nearbyProps;
        /// <summary>
        /// Step 30 copies the animated bomb's transform into these fields just before that prop is
        /// deleted and recreated.
        /// </summary>
        float bombposX;
        float bombposY;
        float bombposZ;
        float bombposH;
        Vector3 bombRot;
        Prop dufflebagProp;
        Prop bombProp;
        /// <summary>
        /// Handles of the bomb-planting scene (SceneID) and the statue-taking scene (Scene3ID),
        /// whose phases drive steps 30, 91 and 92.
        /// </summary>
        int SceneID;
        int Scene3ID;

        Prop caseProp;
        Prop bag3Prop;
        Prop carryboxProp;

        ScriptSettings SettingsData;
        Keys keybind;

        /// <summary>
        /// Amount added to the player's money in the final stage. It comes from the ini file.
        /// </summary>
        int MoneyAmount;

        /// <summary>
        /// Reads the "settings" section of the ini file. If Key or MoneyAmount is absent, GetValue
        /// returns the defaults given here (J and 40000). The handlers are attached only after both
        /// values are loaded.
        /// </summary>
        public Main()
        {
            SettingsData = ScriptSettings.Load("scripts//armenianheist.ini");
            keybind = SettingsData.GetValue("settings", "Key", Keys.J);
            MoneyAmount = SettingsData.GetValue("settings", "MoneyAmount", 40000);
            Tick += onTick;
            KeyDown += onKeyDown;
        }
        /// <summary>
        /// Runs every frame. It does nothing until onKeyDown sets missionactive. It then runs the
        /// relationship and door side tasks before dispatching on missionindex. Steps that call
        /// Script.Wait suspend this handler, so no other stage or side task runs until the wait
        /// ends.
        /// </summary>
        void onTick(object sender, EventArgs e)
        {
            if (missionactive == true)
            {
                // Re-applying Hate every frame keeps the gang group hostile to the player's group
                // for the rest of the mission once step 66 sets rsgActive.
                if (rsgActive == true)
                {
                    World.SetRelationshipBetweenGroups(Relationship.Hate, plrChar.RelationshipGroup, armRSG);
                }
                if (DoorLock == true)
                {
                    switch (doorIndex)
                    {
                        case 0:
                            // Scans a 3-unit radius around the store door every frame. Each prop
                            // whose model matches doorModel is moved to a fixed position and
                            // heading and frozen, which holds the door shut from step 0 until the
                            // explosion.
                            nearbyProps = World.GetNearbyProps(new Vector3(241.7905f, 360.1667f, 105.6186f), 3f);
                            for (int i = 0; i < nearbyProps.Length; i++)
                            {
                                if (nearbyProps[i].Model == doorModel)
                                {
                                    nearbyProps[i].Position = new Vector3(241.3621f, 361.0471f, 105.8883f);
                                    nearbyProps[i].Heading = 159.9f;
                                    nearbyProps[i].FreezePosition = true;
                                }
                            }
                            break;
                        // After step 40 sets doorIndex to 10, the same scan unfreezes the matching
                        // door props every frame so they can move freely.
                        case 10:
                            nearbyProps = World.GetNearbyProps(new Vector3(241.7905f, 360.1667f, 105.6186f), 3f);
                            for (int i = 0; i < nearbyProps.Length; i++)
                            {
                                if (nearbyProps[i].Model == doorModel)
                                {
                                    nearbyProps[i].FreezePosition = false;
                                }
                            }
                            break;
                    }
                }
                
                switch (missionindex)
                {
                    // Runs once per start: sends the instruction, creates the route blip at the
                    // store and arms the door lock, then moves straight to step 1.
                    case 0:
                        UI.Notify("Drive to the location I sent you . You will know what to do after.");
                        missionBlip = World.CreateBlip(new Vector3(241.2484f, 358.3255f, 105.5936f));
                        if (missionBlip.Exists())
                        {
                            missionBlip.Sprite = (BlipSprite)765;
                            missionBlip.ShowRoute = true;
                            missionBlip.Name = "Armenian Gang heist";
                            missionBlip.Color = BlipColor.Red;
                        }
                        // Turns on the per-tick door pinning in mode 0 so the door stays closed
                        // while the bomb is planted.
                        DoorLock = true;
                        doorIndex = 0;
                        missionindex = 1;
                        break;
                    case 1:

                        // The marker is drawn every frame of step 1, one unit below the point used
                        // for the 1.5-unit distance test, which puts it at the player's feet.
                        World.DrawMarker(MarkerType.VerticalCylinder, new Vector3(241.7905f, 360.1667f, 104.6186f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.5f, 1.5f, 0.5f), System.Drawing.Color.Yellow);

                        if (plrChar.Position.DistanceTo(new Vector3(241.7905f, 360.1667f, 105.6186f)) < 1.5f)
                        {
                            DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to plant a bomb on the door");
                            // IsControlJustPressed is true only on the frame the control goes
                            // down, so one press advances the stage once.
                            if (Game.IsControlJustPressed(2, GTA.Control.Context))
                            {
                                missionBlip.Remove();
                                // Snaps the player to a fixed spot and heading. Step 20 builds the
                                // planting scene from the player's position and rotation, so the
                                // animation always starts from the same place against the door.
                                plrChar.Position = new Vector3(242.0241f, 360.7802f, 104.7381f);
                                plrChar.Heading = 344.6761f;
                                missionindex = 10;
                            }
                        }
                        break;
                    case 10:
                        // Loads the bomb and bag models and spawns one prop from each at the
                        // player. A prop is created only when its model is valid and present in
                        // the game files. Otherwise its field keeps its previous value, and step
                        // 20 still hands it to the scene.
                        bombModel = new Model("prop_ld_bomb");
                        bombModel.Request(10000);
                        Function.Call(Hash.REQUEST_ANIM_DICT, "anim@scripted@heist@ig11_bomb_plant@male@");
                        if (bombModel.IsValid && bombModel.IsInCdImage)
                        {

                            // Request starts streaming the model, and this loop waits in 50 ms
                            // steps until it is loaded. The handler stays suspended for the whole
                            // time.
                            while (!bombModel.IsLoaded)
                                GTA.Script.Wait(50);
                            bombProp = World.CreateProp(bombModel, plrChar.Position, false, false);
                        }
                        Model duffleBagModel = new Model("hei_p_m_bag_var22_arm_s");
                        duffleBagModel.Request(10000);
                        if (duffleBagModel.IsValid && duffleBagModel.IsInCdImage)
                        {

                            while (!duffleBagModel.IsLoaded)
                                GTA.Script.Wait(50);
                            dufflebagProp = World.CreateProp(duffleBagModel, plrChar.Position, false, false);
                        }
                        missionindex = 20;
                        break;
                    case 20:
                        // Switches to a fixed scripted camera facing the door. The scene origin is
                        // the player's position raised 0.7 units, using the player's rotation. The
                        // player and both props join the scene with their matching "enter" clips,
                        // so they move together.
                        bombCamera = World.CreateCamera(new Vector3(242.6951f, 357.6254f, 106.5814f), new Vector3(0f,0f,15.63895f), 70f);
                        World.RenderingCamera = bombCamera;
                        SceneID = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, plrChar.Position.X, plrChar.Position.Y, plrChar.Position.Z + 0.7f, plrChar.Rotation.X, plrChar.Rotation.Y, plrChar.Rotation.Z, 2);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, plrChar, SceneID, "anim@scripted@heist@ig11_bomb_plant@male@", "enter", 1f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bombProp, SceneID, "enter_bomb", "anim@scripted@heist@ig11_bomb_plant@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, dufflebagProp, SceneID, "enter_bag", "anim@scripted@heist@ig11_bomb_plant@male@", 1f, -1f, 0, 1148846080);
                        missionindex = 30;
                        break;
                    case 30:
                        // Waits until the planting animation is over 99% complete before finishing
                        // the plant. This check repeats every frame until the phase passes that
                        // value.
                        if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, SceneID) > 0.99f)
                        {
                            
                                Game.PlaySound("Bomb_Detonate", "0");
                            Game.PlaySound("0", "Bomb_Detonate");
                            int sound = Function.Call<int>(Hash.GET_SOUND_ID);
                            Function.Call(Hash.PLAY_SOUND_FROM_ENTITY, sound, "Bomb_Detonate", bombProp, "0", 0, 0);
                            if (Function.Call<bool>(Hash.HAS_SOUND_FINISHED, sound))
                            {
                                Function.Call(Hash.STOP_SOUND, sound);
                            }

                            // Destroys the planting camera and clears World.RenderingCamera so the
                            // view returns to the gameplay camera.
                            bombCamera.Destroy();
                            World.RenderingCamera.Destroy();
                            if (World.RenderingCamera != null)
                            {
                                World.RenderingCamera = null;

                            }
                            bombposX = bombProp.Position.X;
                            bombposY = bombProp.Position.Y;
                            bombposZ = bombProp.Position.Z;
                            bombposH = bombProp.Heading;
                            bombRot = bombProp.Rotation;
                            // Fixed point on the door where the static bomb is recreated after the
                            // animated one is removed.
                            bombPos = new Vector3(241.9299f, 360.718f, 106.3193f);
                            if (dufflebagProp.Exists() && dufflebagProp != null)
                            {
                                dufflebagProp.Delete();
                            }

                            if (bombProp.Exists() && bombProp != null)
                            {
                                while (bombProp == null)
                                {
                                    GTA.Script.Wait(50);
                                    UI.ShowSubtitle("Loading.");
                                    UI.ShowSubtitle("Loading..");
                                    UI.ShowSubtitle("Loading...");
                                }
                                bombProp.Delete();
                            }
                            // Clears the player's tasks, which takes the player out of the
                            // synchronized scene so they can move again.
                            plrChar.Task.ClearAll();
                            // Recreates the bomb from the already loaded model at the door and
                            // freezes it so it stays attached to the door until step 50 removes
                            // it.
                            bombProp = World.CreateProp(bombModel, bombPos, false, false);
                            bombProp.Heading = -12.5599f;
                            bombProp.FreezePosition = true;
                            for (int i = 0; i == loadingIndex; i++)
                            {
                                GTA.Script.Wait(10);
                                UI.ShowSubtitle(i.ToString());
                            }
                            missionindex = 40;
                        }
                        break;
                    case 40:
                        // Shown every frame until the player reaches the cover marker and presses
                        // the cover control.
                        UI.ShowSubtitle("Find a Good ~y~Cover~w~ Position");

                        World.DrawMarker(MarkerType.VerticalCylinder, new Vector3(251.6204f, 358.1052f, 104.7364f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 1.0f, 0.5f), System.Drawing.Color.Yellow);

                        if (plrChar.Position.DistanceTo(new Vector3(251.6204f, 358.1052f, 104.7364f)) < 1.5f)
                        {
                            DisplayHelpTextThisFrame("Press ~INPUT_COVER~ to Take a cover");
                            if (Game.IsControlJustPressed(2, GTA.Control.Cover))
                            {
                                // Switches to a camera looking back at the door, then waits 2 s
                                // before the blast so the view is in place.
                                coverCamera = World.CreateCamera(new Vector3(252.7341f, 355.3861f, 106.9207f), new Vector3(0f, 0f, 64.85262f), 80f);
                                World.RenderingCamera = coverCamera;
                                GTA.Script.Wait(2000);
                                // From the next tick onward, the door handling at the top of
                                // onTick unfreezes the door props instead of pinning them.
                                doorIndex = 10;
                                // Creates the blast at the door position. The handler then waits
                                // 1.5 s before returning to the gameplay camera.
                                World.AddExplosion(new Vector3(241.7905f, 360.1667f, 105.1f), (ExplosionType)29, 12, 6);
                                GTA.Script.Wait(1500);
                                World.RenderingCamera.Destroy();
                                if (World.RenderingCamera != null)
                                {
                                    World.RenderingCamera = null;

                                }
                                missionindex = 50;
                            }
                        }
                        break;
                    case 50:
                        // Removes the static bomb left on the door after the blast.
                        if (bombProp.Exists() && bombProp != null)
                        {
                            bombProp.Delete();
                        }
                        missionindex = 60;
                        break;
                    case 60:
                        // Requests the hostage animation dictionary used by the two peds spawned
                        // below.
                        Function.Call(Hash.REQUEST_ANIM_DICT, "anim@heists@fleeca_bank@hostages@ped_d@");
                        // Spawns two store peds from raw model hashes, each with a red blip. A
                        // blip is styled only if the ped exists.
                        storeGoon1 = World.CreatePed((GTA.Native.PedHash)4058522530, new Vector3(244.4585f, 371.3602f, 105.7382f), 173.4788f);
                        if (storeGoon1 != null)
                        {
                            storeGoon1.AddBlip();
                            if (storeGoon1.Exists())
                            {
                                storeGoon1.CurrentBlip.Sprite = (BlipSprite)270;
                                storeGoon1.CurrentBlip.Color = BlipColor.Red;
                            }
                        }
                        storeGoon2 = World.CreatePed((GTA.Native.PedHash)3882958867, new Vector3(246.2116f, 370.3262f, 105.7382f), 150.8248f);
                        if (storeGoon2 != null)
                        {
                            storeGoon2.AddBlip();
                            if (storeGoon2.Exists())
                            {
                                storeGoon2.CurrentBlip.Sprite = (BlipSprite)270;
                                storeGoon2.CurrentBlip.Color = BlipColor.Red;
                            }
                        }
                        storeGoonsRG = World.AddRelationshipGroup("p2pedsRG");
                        // Both peds are first put in the player's own relationship group, so they
                        // are not treated as enemies during the intimidation. Step 65 moves them
                        // to storeGoonsRG and makes that group hated.
                        storeGoon1.RelationshipGroup = plrChar.RelationshipGroup;
                        storeGoon2.RelationshipGroup = plrChar.RelationshipGroup;
                        World.SetRelationshipBetweenGroups(Relationship.Like, plrChar.RelationshipGroup, storeGoonsRG);
                        // Plays looping hostage clips (flinch_loop and idle) so the peds cower
                        // until the player reaches them.
                        Function.Call(Hash.TASK_PLAY_ANIM, storeGoon1, "anim@heists@fleeca_bank@hostages@ped_d@", "flinch_loop", 8f, 0.0f, -1, 1, 1f, 0, 0, 0);
                        Function.Call(Hash.TASK_PLAY_ANIM, storeGoon2, "anim@heists@fleeca_bank@hostages@ped_d@", "idle", 8f, 0.0f, -1, 1, 1f, 0, 0, 0);
                        missionindex = 61;
                        break;
                    case 61:
                        
                        // The zero check makes the two looped smoke effects start only once, even
                        // though this step runs every frame. Both are placed at storeGoon1's
                        // position.
                        if (smokeFx1 == 0)
                        {
                            smokeFx1 = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_AT_COORD, "exp_grd_grenade_smoke", storeGoon1.Position.X, storeGoon1.Position.Y, storeGoon1.Position.Z, 0.0f, 0.0f, 0.0f, 10.0f, 0, 0, 0, 0);
                            smokeFx2 = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_AT_COORD, "exp_grd_grenade_smoke", storeGoon1.Position.X, storeGoon1.Position.Y, storeGoon1.Position.Z, 0.0f, 0.0f, 0.0f, 1065353216, 0, 0, 0, 0);
                        }
                        World.DrawMarker(MarkerType.VerticalCylinder, new Vector3(243.5125f, 364.8509f, 104.7382f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.5f, 1.5f, 0.5f), System.Drawing.Color.Yellow);
                        if (plrChar.Position.DistanceTo(new Vector3(243.5125f, 364.8509f, 104.7382f)) < 1.5f)
                        {
                            DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to ~r~Intimidate ~w~them");
                            if (Game.IsControlJustPressed(2, GTA.Control.Context))
                            {
                                // Shows the dialogue as two timed subtitles. The waits hold the
                                // handler for 3 s and then 4 s so each line stays on screen before
                                // the smoke is stopped.
                                UI.ShowSubtitle("Show me where the fuck is the Armenian boss !", 3000);
                                GTA.Script.Wait(3000);
                                UI.ShowSubtitle("~r~Goon : ~w~Ok please just dont kill me ! , He's located at ~Y~Elysian Island", 4000);
                                GTA.Script.Wait(4000);
                                Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, smokeFx1, 0);
                                Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, smokeFx2, 0);
                                // Only smokeFx1 is reset, because it is the value the start guard
                                // checks. A later run of step 61 will then start the effects
                                // again.
                                smokeFx1 = 0;
                                missionindex = 65;
                            }
                        }
                        break;
                    case 65:
                        // Runs every frame while in step 65. Moving the peds into storeGoonsRG and
                        // setting Hate turns them hostile, and the stage waits until both are
                        // dead.
                        storeGoon1.RelationshipGroup = storeGoonsRG;
                        storeGoon2.RelationshipGroup = storeGoonsRG;
                        World.SetRelationshipBetweenGroups(Relationship.Hate, plrChar.RelationshipGroup, storeGoonsRG);
                        UI.ShowSubtitle("~r~Kill Them");
                        if (storeGoon1.IsDead == true && storeGoon2.IsDead == true)
                        {
                            // Blips are removed only when both still exist. Otherwise they are
                            // left as they are.
                            if (storeGoon1.CurrentBlip.Exists() && storeGoon2.CurrentBlip.Exists())
                            {
                                storeGoon1.CurrentBlip.Remove();
                                storeGoon2.CurrentBlip.Remove();
                            }
                            // Creates the route blip to the gang location. All setup for the next
                            // area is gated on that blip existing.
                            armenianBlip = World.CreateBlip(armenianLocation);
                            if (armenianBlip.Exists() && armenianBlip != null)
                            {
                                armenianBlip.ShowRoute = true;
                                Function.Call(unchecked((Hash)(-4741730288514323367L)), -227.3276f, -2653.858f, 6.000297f, 40f, 1);
                                Function.Call((Hash)128275295070891702L, -227.3276f, -2653.858f, 6.000297f, 40f, false, false, false,false,false,false);
                                    armenianBlip.Sprite = (BlipSprite)310;
                                armenianBlip.Name = "Armenian Location";
                                armenianBlip.Color = BlipColor.Red;
                                // Emptying the lists means a restarted mission fills them only
                                // with the entities spawned in this run.
                                armVL.Clear();
                                armList.Clear();

                                // Spawns four vehicles from raw model hashes. Each non-null result
                                // is added to armVL so step 82 can delete them later.
                                Vehicle armVehicle1 = World.CreateVehicle((GTA.Native.VehicleHash)2536587772, new Vector3(-215.838f, -2634.723f, 6.002907f), 90.25489f);
                                if (armVehicle1 != null)
                                {
                                    armVL.Add(armVehicle1);
                                }
                                Vehicle armVehicle2 = World.CreateVehicle((GTA.Native.VehicleHash)3900892662, new Vector3(-224.8155f, -2634.714f, 6.001937f), 89.83634f);
                                if (armVehicle2 != null)
                                {
                                    armVL.Add(armVehicle2);
                                }
                                Vehicle armVehicle3 = World.CreateVehicle((GTA.Native.VehicleHash)2536587772, new Vector3(-235.4065f, -2634.615f, 6.002736f), 91.10992f);
                                if (armVehicle3 != null)
                                {
                                    armVL.Add(armVehicle3);
                                }
                                Vehicle armVehicle4 = World.CreateVehicle((GTA.Native.VehicleHash)788747387, new Vector3(-198.7556f, -2641.875f, 6.02507f), 8.393829f);
                                if (armVehicle4 != null)
                                {
                                    armVL.Add(armVehicle4);
                                }
                                foreach (Vehicle arVeh in armVL)
                                {
                                    // Each existing vehicle gets a matte black paint job, black
                                    // window tint and neon on all four sides.
                                    if (arVeh != null && arVeh.Exists() == true)
                                    {
                                        arVeh.PrimaryColor = VehicleColor.MatteBlack;
                                        arVeh.WindowTint = VehicleWindowTint.PureBlack;
                                        arVeh.SetNeonLightsOn(VehicleNeonLight.Front, true);
                                        arVeh.SetNeonLightsOn(VehicleNeonLight.Right, true);
                                        arVeh.SetNeonLightsOn(VehicleNeonLight.Back, true);
                                        arVeh.SetNeonLightsOn(VehicleNeonLight.Left, true);
                                    }
                                }

                                // Spawns eight gang peds at fixed positions. Each non-null ped is
                                // added to armList, and step 70 expects eight to be dead.
                                GTA.Ped armPed1 = World.CreatePed((GTA.Native.PedHash)4058522530, new Vector3(-220.1929f, -2666.906f, 6.000299f), 359.1709f);
                                if (armPed1 != null) { armList.Add(armPed1); }
                                GTA.Ped armPed2 = World.CreatePed((GTA.Native.PedHash)4255728232, new Vector3(-216.7586f, -2665.805f, 6.000298f), 84.10084f);
                                if (armPed2 != null) {  armList.Add(armPed2); }
                                GTA.Ped armPed3 = World.CreatePed((GTA.Native.PedHash)3310258058, new Vector3(-220.5418f, -2650.237f, 6.000292f), 6.282398f);
                                if (armPed3 != null) { armList.Add(armPed3); }
                                GTA.Ped armPed4 = World.CreatePed((GTA.Native.PedHash)3882958867, new Vector3(-224.9724f, -2650.213f, 6.000292f), 2.969316f);
                                if (armPed4 != null) { armList.Add(armPed4); }
                                GTA.Ped armPed5 = World.CreatePed((GTA.Native.PedHash)4255728232, new Vector3(-229.6477f, -2650.198f, 6.000293f), 1.758602f);
                                if (armPed5 != null) { armList.Add(armPed5); }
                                GTA.Ped armPed6 = World.CreatePed((GTA.Native.PedHash)3310258058, new Vector3(-234.0168f, -2650.273f, 6.000294f), 3.271214f);
                                if (armPed6 != null) { armList.Add(armPed6); }
                                GTA.Ped armPed7 = World.CreatePed((GTA.Native.PedHash)4058522530, new Vector3(-232.2171f, -2662.502f, 6.000293f), 2.371947f);
                                if (armPed7 != null) { armList.Add(armPed7); }
                                GTA.Ped armPed8 = World.CreatePed((GTA.Native.PedHash)3882958867, new Vector3(-235.2839f, -2662.284f, 6.000294f), 357.9306f);
                                if (armPed8 != null) { armList.Add(armPed8); }

                                // For each ped, one random value picks an idle clip from the
                                // security-guard dictionary, and a second random value picks the
                                // weapon it is given.
                                foreach (GTA.Ped arP in armList)
                                {
                                    Function.Call(Hash.REQUEST_ANIM_DICT, "anim@move_m@security_guard");
                                    int RANDNUM = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 2);
                                    if (RANDNUM == 0)
                                    {
                                        arP.Task.PlayAnimation("anim@move_m@security_guard", "idle_var_01", 1.0f, -1, AnimationFlags.Loop);
                                    }
                                    else if (RANDNUM == 1)
                                    {
                                        arP.Task.PlayAnimation("anim@move_m@security_guard", "idle_var_02", 1.0f, -1, AnimationFlags.Loop);
                                    }
                                    else if (RANDNUM == 2)
                                    {
                                        arP.Task.PlayAnimation("anim@move_m@security_guard", "idle_var_03", 1.0f, -1, AnimationFlags.Loop);
                                    }
                                    int RANDNUM2 = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 4);
                                    if (RANDNUM2 == 0)
                                    {
                                        arP.Weapons.Give(GTA.Native.WeaponHash.MicroSMG, -1, true, true);
                                    }
                                    else if (RANDNUM2 == 1)
                                    {
                                        arP.Weapons.Give(GTA.Native.WeaponHash.CombatPistol, -1, true, true);
                                    }
                                    else if (RANDNUM2 == 2)
                                    {
                                        arP.Weapons.Give(GTA.Native.WeaponHash.AssaultRifle, -1, true, true);
                                    }
                                    else if (RANDNUM2 == 3)
                                    {
                                        arP.Weapons.Give(GTA.Native.WeaponHash.PumpShotgun, -1, true, true);
                                    }
                                    else if (RANDNUM2 == 4)
                                    {
                                        arP.Weapons.Give(GTA.Native.WeaponHash.CombatPistol, -1, true, true);
                                    }
                                }
                                // Places a frozen container prop that the later container scene
                                // animates.
                                Model containerModel = new Model("tr_prop_tr_container_01a");
                                containerModel.Request(10000);
                                if (containerModel.IsValid && containerModel.IsInCdImage)
                                {

                                    while (!containerModel.IsLoaded)
                                        GTA.Script.Wait(50);
                                    containerProp = World.CreateProp(containerModel, new Vector3(-229.5615f, -2660.045f, 5.0018f), false, false);
                                    containerProp.Heading = -178.8248f;
                                    containerProp.FreezePosition = true;
                                    // The only point where step 65 advances. It is reached only
                                    // when the container model is valid, after every spawn above
                                    // has been done.
                                    missionindex = 66;
                                }
                            }
                        }
                        break;
                    case 66:
                        UI.ShowSubtitle("Get to the Destination");
                        // Stays in this stage, showing the subtitle, until the player is within 60
                        // units of armenianLocation.
                        if (plrChar.Position.DistanceTo(armenianLocation) < 60f)
                        {
                            if (armenianBlip.Exists())
                            {
                                armenianBlip.Remove();
                            }
                            foreach (GTA.Ped arP in armList)
                            {
                                // Sets rsgActive so the tick keeps the gang group hostile from now
                                // on. Each ped is moved into armRSG and given a blip.
                                rsgActive = true;
                                armRSG = World.AddRelationshipGroup("armRSG");
                                arP.RelationshipGroup = armRSG;
                                arP.AddBlip();
                                if (arP.CurrentBlip.Exists())
                                {
                                    // RANDNUM3 chooses between two red blip sprites for each ped.
                                    int RANDNUM3 = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 2);
                                    if (RANDNUM3 == 1)
                                    {
                                        arP.CurrentBlip.Sprite = (BlipSprite)270;
                                        arP.CurrentBlip.Color = BlipColor.Red;
                                    }
                                    else if (RANDNUM3 == 2)
                                    {
                                        arP.CurrentBlip.Sprite = (BlipSprite)726;
                                        arP.CurrentBlip.Color = BlipColor.Red;
                                    }
                                }
                            }
                            missionindex = 70;
                        }
                        break;
                    case 70:
                        UI.ShowSubtitle("Kill all ~r~Armenian ~w~goons");
                        // Removes the blip of every dead gang ped each frame, so only living
                        // targets stay on the map.
                        foreach (GTA.Ped arP in armList)
                        {
                            if (arP.IsDead)
                            {
                                if (arP.CurrentBlip.Exists())
                                {
                                    arP.CurrentBlip.Remove();
                                }
                            }
                        }
                        // Counts dead peds in armList, stopping at 8. With all eight spawned and
                        // dead, the count reaches 8 and the mission moves on. With seven dead it
                        // stays at 7 and the stage repeats next frame.
                        int countKilled = 0;
                        foreach (GTA.Ped arP in armList)
                        {
                            if (arP.IsDead && countKilled != 8)
                            {
                                countKilled++;
                            }
                        }
                        if (countKilled == 8)
                        {
                            missionindex = 79;
                        }
                        break;
                    case 79:
                        // As at the store, the marker is drawn one unit below the point used for
                        // the 1.5-unit distance test in front of the container.
                        World.DrawMarker(MarkerType.VerticalCylinder, new Vector3(-229.6122f, -2657.648f, 5.000294f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.5f, 1.5f, 0.5f), System.Drawing.Color.Yellow);
                        if (plrChar.Position.DistanceTo(new Vector3(-229.6122f, -2657.648f, 6.000294f)) < 1.5f)
                        {
                            DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to open the Container");
                            if (Game.IsControlJustPressed(2, GTA.Control.Context))
                            {
                                missionindex = 80;
                            }
                        }
                        break;
                    case 80:
                        // Deletes the dead gang peds before the container scene starts.
                        foreach (GTA.Ped arP in armList)
                        {
                            if (arP.Exists() && arP.IsDead)
                            {
                                arP.Delete();
                            }
                        }
                        // Places the player at a fixed spot in front of the container. The bag,
                        // grinder and lock props below spawn at this position.
                        plrChar.Position = new Vector3(-229.6122f, -2657.648f, 5.000294f);
                        duffleBag2Model = new Model("hei_p_m_bag_var22_arm_s");
                        duffleBag2Model.Request(10000);
                        if (duffleBag2Model.IsValid && duffleBag2Model.IsInCdImage)
                        {

                            while (!duffleBag2Model.IsLoaded)
                                GTA.Script.Wait(50);
                            duffleBag2Prop = World.CreateProp(duffleBag2Model, plrChar.Position, false, false);
                        }

                        Model grinderModel = new Model("tr_prop_tr_grinder_01a");
                        grinderModel.Request(10000);
                        if (grinderModel.IsValid && grinderModel.IsInCdImage)
                        {

                            while (!grinderModel.IsLoaded)
                                GTA.Script.Wait(50);
                            grinderProp = World.CreateProp(grinderModel, plrChar.Position, false, false);
                        }
                        Model lockModel = new Model("tr_prop_tr_lock_01a");
                        lockModel.Request(10000);
                        if (lockModel.IsValid && lockModel.IsInCdImage)
                        {

                            while (!lockModel.IsLoaded)
                                GTA.Script.Wait(50);
                            lockProp = World.CreateProp(lockModel, plrChar.Position, false, false);
                        }
                        Function.Call(Hash.REQUEST_ANIM_DICT, "anim@scripted@player@mission@tunf_train_ig1_container_p1@male@");
                        // The scene is anchored at the container's position and rotation. The
                        // player, bag, container, lock and grinder each play their own "action"
                        // clip from one dictionary relative to that anchor.
                        SceneID2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, containerProp.Position.X, containerProp.Position.Y, containerProp.Position.Z, containerProp.Rotation.X, containerProp.Rotation.Y, containerProp.Rotation.Z, 2);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, plrChar, SceneID2, "anim@scripted@player@mission@tunf_train_ig1_container_p1@male@", "action", 1f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, duffleBag2Prop, SceneID2, "action_bag", "anim@scripted@player@mission@tunf_train_ig1_container_p1@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, containerProp, SceneID2, "action_container", "anim@scripted@player@mission@tunf_train_ig1_container_p1@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, lockProp, SceneID2, "action_lock", "anim@scripted@player@mission@tunf_train_ig1_container_p1@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, grinderProp, SceneID2, "action_angle_grinder", "anim@scripted@player@mission@tunf_train_ig1_container_p1@male@", 1f, -1f, 0, 1148846080);
                        missionindex = 81;
                        break;
                    case 81:
                        // Once the container scene passes 60%, spawns a frozen case prop inside
                        // the container. The stage advances only when the case model is valid.
                        if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, SceneID2) > 0.6f)
                        {
                            Model caseModel = new Model("tr_prop_tr_adv_case_01a");
                            caseModel.Request(10000);
                            if (caseModel.IsValid && caseModel.IsInCdImage)
                            {

                                while (!caseModel.IsLoaded)
                                    GTA.Script.Wait(50);
                                caseProp = World.CreateProp(caseModel, new Vector3(-229.4268f, -2664.177f, 5.6242f), false, false);
                                caseProp.Heading = -179.1074f;
                                caseProp.FreezePosition = true;
                                missionindex = 82;
                            }
                        }
                        break;
                    case 82:
                        // At 80%, setting the scene rate to 0 freezes the scene, and clearing
                        // tasks frees the player. The animated container is deleted and its
                        // replacement is handled below.
                        if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, SceneID2) > 0.8f)
                        {
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, SceneID2, 0f);
                            plrChar.Task.ClearAll();
                            containerProp.Delete();
                            
                             // The replacement container is spawned only once the original is
                             // confirmed gone. The bag, grinder, lock and gang vehicles are
                             // removed in the same pass.
                             if (!containerProp.Exists())
                               {
                                    Model container2Model = new Model("prop_container_03_ld");
                                     container2Model.Request(10000);
                                     if (container2Model.IsValid && container2Model.IsInCdImage)
                                     {

                                      while (!container2Model.IsLoaded)
                                              GTA.Script.Wait(50);
                                        container2Prop = World.CreateProp(container2Model, new Vector3(-229.5172f, -2661.673f, 5.0018f), false, false);
                                        container2Prop.Heading = -178.6077f;
                                        container2Prop.FreezePosition = true;
                                     }
                               if (duffleBag2Prop.Exists() && duffleBag2Prop != null)
                               {
                                        duffleBag2Prop.Delete();
                               }
                                    if (grinderProp.Exists() && grinderProp != null)
                                    {
                                        grinderProp.Delete();
                                    }
                                    if (lockProp.Exists() && lockProp != null)
                                    {
                                        lockProp.Delete();
                                    }
                               // Deletes every gang vehicle collected in step 65.
                               foreach (Vehicle arVeh in armVL)
                               {
                                        if (arVeh.Exists() && arVeh != null)
                                        {
                                            arVeh.Delete();
                                        }
                               }
                                missionindex = 83;
                            }
                        }
                        break;
                    case 83:
                        // Waits for the player at the case inside the container and a context
                        // press before starting the statue scene.
                        World.DrawMarker(MarkerType.VerticalCylinder, new Vector3(-229.4932f, -2662.951f, 5.198705f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.5f, 1.5f, 0.5f), System.Drawing.Color.Yellow);
                        if (plrChar.Position.DistanceTo(new Vector3(-229.4932f, -2662.951f, 6.198705f)) < 1.5f)
                        {
                            DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to steal the statue");
                            if (Game.IsControlJustPressed(2, GTA.Control.Context))
                            {
                                missionindex = 84;
                            }
                        }
                        break;
                    case 84:
                        // Spawns a fresh bag at the player for the statue scene in step 90. The
                        // mission moves on even if the model is not valid.
                        Model bag3Model = new Model("hei_p_m_bag_var22_arm_s");
                        bag3Model.Request(10000);
                        if (bag3Model.IsValid && bag3Model.IsInCdImage)
                        {

                            while (!bag3Model.IsLoaded)
                                GTA.Script.Wait(50);
                            bag3Prop = World.CreateProp(bag3Model, plrChar.Position, false, false);
                        }
                        missionindex = 85;
                        break;
                    case 85:
                        
                        // Moves straight on with no work of its own.
                        missionindex = 86;
                        break;
                    case 86:
                        // Spawns a frozen carry box at the case's position and heading. It joins
                        // the statue scene in step 90.
                        Model carryBoxModel = new Model("tr_prop_tr_carry_box_01a");
                        carryBoxModel.Request(10000);
                        if (carryBoxModel.IsValid && carryBoxModel.IsInCdImage)
                        {

                            while (!carryBoxModel.IsLoaded)
                                GTA.Script.Wait(50);
                            carryboxProp = World.CreateProp(carryBoxModel, caseProp.Position, false, false);
                            carryboxProp.Heading = -179.1074f;
                            carryboxProp.FreezePosition = true;
                            
                        }

                        missionindex = 90;
                        break;
                    case 90:
                        // Creates the statue scene anchored at the case's transform. The player,
                        // bag, case and carry box play their own "action" clips from the same
                        // dictionary so they line up.
                        Function.Call(Hash.REQUEST_ANIM_DICT, "anim@scripted@player@mission@tunf_conv_ig1_monyplate@male@");
                        Scene3ID = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, caseProp.Position.X, caseProp.Position.Y, caseProp.Position.Z, caseProp.Rotation.X, caseProp.Rotation.Y, caseProp.Rotation.Z, 2);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, plrChar, Scene3ID, "anim@scripted@player@mission@tunf_conv_ig1_monyplate@male@", "action", 1f, -1f, 3341, 16, 1148846080, 0);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bag3Prop, Scene3ID, "action_bag", "anim@scripted@player@mission@tunf_conv_ig1_monyplate@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, caseProp, Scene3ID, "action_case", "anim@scripted@player@mission@tunf_conv_ig1_monyplate@male@", 1f, -1f, 0, 1148846080);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, carryboxProp, Scene3ID, "action_carry_box", "anim@scripted@player@mission@tunf_conv_ig1_monyplate@male@", 1f, -1f, 0, 1148846080);
                        missionindex = 91;
                        break;
                    case 91:
                        // Past 50%, the scene is held at rate 0 on every frame, and the help
                        // prompt stays up until the attack control is pressed.
                        if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, Scene3ID) > 0.5f)
                        {
                            
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, Scene3ID, 0f);
                            DisplayHelpTextThisFrame("Press ~INPUT_ATTACK~ to steal it");
                            if (Game.IsControlJustPressed(2, GTA.Control.Attack))
                            {
                                // Restores normal speed so the rest of the animation plays, and
                                // step 92 waits for it to finish.
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, Scene3ID, 1f);
                                missionindex = 92;

                            }
                        }
                        break;
                    case 92:
                        // When the scene is over 99% complete, sends the payment notification,
                        // adds MoneyAmount to the player's cash and frees the player.
                        if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, Scene3ID) > 0.99f)
                        {
                            PictureNotification("~y~Anon :", "CHAR_HUMANDEFAULT", "Great Job , Im sending the payment now");
                            Game.Player.Money += MoneyAmount;
                            plrChar.Task.ClearAll();
                            bag3Prop.Delete();
                            // Sets the mission back to idle. Until the key is pressed again,
                            // onTick does nothing apart from returning early.
                            missionactive = false;
                            missionindex = -1;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Posts a notification in three parts: it requests the texture dictionary named by pic,
        /// sets the body text as the message, and then calls a raw-hash native that receives pic
        /// twice and sender before the notification is drawn.
        /// </summary>
        void PictureNotification(string sender, string pic, string body)
        {
            Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, pic);
            Function.Call(Hash._SET_NOTIFICATION_TEXT_ENTRY, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, body);
            Function.Call((Hash)6683196358793214270L, pic, pic, 0, 1, sender, "", 1f);
            Function.Call(Hash._DRAW_NOTIFICATION, false, true);
        }
        /// <summary>
        /// Shows the help text for one frame only, so callers must call it every tick the prompt
        /// should stay up, as the proximity stages do while the player is in range.
        /// </summary>
        void DisplayHelpTextThisFrame(string text)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, 0, 1, -1);
        }
        /// <summary>
        /// Pressing the configured key sets the stage to 0 and turns the mission on. It does so
        /// even while a mission is running, which sends that run back to the first stage.
        /// </summary>
        void onKeyDown(object sender,KeyEventArgs e)
        {
            if (e.KeyCode == keybind)
            {
                missionindex= 0;
                missionactive = true;
            }
        }
    }
}
