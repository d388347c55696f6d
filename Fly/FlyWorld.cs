/*
 * Builds the Fly scene's objects in code. Build creates the camera rig, the managers and the
 * quality, platform, input and curve roots, then calls BuildAudio, BuildPlane, BuildObstacles,
 * BuildTexts and BuildRender, and ends with the wall, book, track manager and FPS counter. Each
 * builder fills one manager's fields with small config objects made by the factories Group,
 * Placement, ParticleSet, Theme, RenderConfig and ColorDef. Build keeps only the plane that
 * BuildPlane returns, and uses it to aim the follow camera. TrackLength and BeatInterval size
 * every generated clip and every beat list alike.
 */
using System.Collections.Generic;
using SWS;
using UnityEngine;
using VacuumShaders.CurvedWorld;
using Weltavex;

namespace Fly
{
    /// <summary>
    /// The 3D side of the Fly scene: camera rig, managers, the plane, backgrounds, particles,
    /// obstacles, texts and music.
    /// </summary>
    public static class FlyWorld
    {
        /// <summary>
        /// Seconds given to every generated clip and to each beat map's length. With BeatInterval
        /// 0.5, Beats yields 239 beats per track: 0.5, 1.0, and so on up to 119.5.
        /// </summary>
        public const float TrackLength = 120f;
        /// <summary>
        /// Spacing of the placeholder beats. 0.5 is exact in binary, so the sums that Beats adds up
        /// land exactly on multiples of it, with no drift near the end of the track.
        /// </summary>
        public const float BeatInterval = 0.5f;

        public static void Build()
        {
            // The camera first: RenderManager's Awake looks for the main camera's effects.
            GameObject rig = Kit.Root("CameraRig");
            // The camera is made under the rig, 0.6 up and 6 back, so whatever FollowCamera does
            // to the rig carries the camera along.
            GameObject cam = Kit.MainCamera(Kit.Child(rig, "Main Camera", new Vector3(0, 0.6f, -6)));
            cam.AddComponent<FxPro>();
            cam.AddComponent<BlurBehind>();
            // The target stays unset here and is filled once BuildPlane has made the plane further
            // down.
            FollowCamera follow = rig.AddComponent<FollowCamera>();

            // A second camera root that gets only a bare Camera component, with no settings
            // changed.
            GameObject uiCam = Kit.Root("UICamera");
            uiCam.AddComponent<Camera>();

            GameObject gm = Kit.Root("GameManager");
            GameManager manager = gm.AddComponent<GameManager>();
            manager.changeColor = true;
            // Distance in kilometres of units taken as metres.
            manager.voyageFactor = 0.001f;
            gm.AddComponent<PathManager>();

            // Paired high and low thresholds for Android memory and frequency. KQuality decides
            // what each pair selects.
            KQuality quality = Kit.Root("KQuality").AddComponent<KQuality>();
            quality.androidHighMemory = 3000;
            quality.androidLowMemory = 1500;
            quality.androidHighFrequency = 2000;
            quality.androidLowFrequency = 1400;

            Kit.Root("KPlatformNew").AddComponent<KPlatformNew>();
            Kit.Root("InputManager").AddComponent<InputManager>();

            // CurvedWorld_Controller and CurveManager share one GameObject.
            GameObject curve = Kit.Root("CurveManager");
            curve.AddComponent<CurvedWorld_Controller>();
            curve.AddComponent<CurveManager>();

            BuildAudio();
            // BuildPlane's result is Build's only link to the objects the builders make. Each of
            // the other builders creates its own roots and hands nothing back.
            PlaneController plane = BuildPlane();
            follow.target = plane.transform;

            BuildObstacles();
            BuildTexts();
            BuildRender();

            // The tunnel wall: a trigger named Wall that keeps to the plane's depth.
            GameObject wall = Kit.Root("Wall");
            wall.AddComponent<Follow>();
            wall.AddComponent<BoxCollider>();

            // A root with a bare MeshRenderer; no mesh or material is set here.
            GameObject book = Kit.Root("BookModel");
            book.AddComponent<MeshRenderer>();

            Kit.Root("SimpleTrackManager").AddComponent<SimpleTrackManager>();
            FPSCounter fps = Kit.Root("HUDFPS").AddComponent<FPSCounter>();
            // The counter's rect sits 10 in from the corner and measures 75 by 50.
            fps.startRect = new UnityEngine.Rect(10, 10, 75, 50);
        }

        /// <summary>
        /// Makes two AudioSources under AudioManager: IdleMusic loops the idle clip, and GameMusic
        /// is left without a clip. It then builds one Music entry per title and groups the tracks
        /// by the theme that unlocks them, before filling the AudioManager's fields.
        /// </summary>
        private static void BuildAudio()
        {
            GameObject go = Kit.Root("AudioManager");
            // Kept in a local so that one clip instance goes both to the idle source and to
            // audio.idleClip.
            AudioClip idleClip = Kit.Clip("idle", TrackLength);
            AudioSource idle = Kit.Child(go, "IdleMusic").AddComponent<AudioSource>();
            idle.clip = idleClip;
            idle.loop = true;
            idle.playOnAwake = false;
            AudioSource game = Kit.Child(go, "GameMusic").AddComponent<AudioSource>();
            game.playOnAwake = false;

            // Titles map to MusicEnum by position, because index i is cast straight to the enum.
            // This order must follow the enum's numbering; for example, entry 3, Tunnel, takes the
            // member whose value is 3.
            string[] titles = { "Deep Sea", "Sea Sand", "Time", "Tunnel", "Voices", "Void", "Rain", "Memories" };
            List<AudioManager.Music> musics = new List<AudioManager.Music>();
            for (int i = 0; i < titles.Length; i++)
            {
                AudioManager.MusicEnum e = (AudioManager.MusicEnum)i;
                AudioManager.Music m = new AudioManager.Music();
                m.musicEnum = e;
                m.name = titles[i];
                // Asset names are built from the enum member's name. For the member tunnel this
                // asks for "tunnelIcon", "tunnelPlayIcon", clip "tunnel" and data "tunnelData".
                m.normalIcon = Kit.Sprite(e + "Icon");
                m.playIcon = Kit.Sprite(e + "PlayIcon");
                m.clip = Kit.Clip(e.ToString(), TrackLength);
                m.enable = true;
                // Each track gets its own MusicData instance, because Beats creates a new one on
                // every call.
                m.data = Beats(e + "Data", TrackLength, BeatInterval);
                musics.Add(m);
            }

            AudioManager audio = go.AddComponent<AudioManager>();
            audio.musicArr = musics.ToArray();
            // Two tracks per theme. Groups refer to tracks by enum value, such as void1 or
            // seaSand, never by display title, so renaming a title leaves the grouping alone.
            audio.CFGArr = new[]
            {
                Group(GameManager.ThemeEnum.Void, AudioManager.MusicEnum.void1, AudioManager.MusicEnum.voices),
                Group(GameManager.ThemeEnum.Tunnel, AudioManager.MusicEnum.tunnel, AudioManager.MusicEnum.time),
                Group(GameManager.ThemeEnum.DeepSea, AudioManager.MusicEnum.deepsea, AudioManager.MusicEnum.seaSand),
                Group(GameManager.ThemeEnum.EX, AudioManager.MusicEnum.rain, AudioManager.MusicEnum.memories),
            };
            audio.idleClip = idleClip;
            audio.idleMusicAS = idle;
            audio.gameMusicAS = game;
            audio.musicBg = Kit.Sprite("MusicBg");
        }

        /// <summary>
        /// A steady placeholder beat: one every interval seconds over the track.
        /// </summary>
        public static MusicData Beats(string name, float length, float interval)
        {
            MusicData data = ScriptableObject.CreateInstance<MusicData>();
            data.name = name;
            data.length = length;
            for (float t = interval; t < length; t += interval)
            {
                MusicData.Beat beat = new MusicData.Beat();
                beat.time = t;
                data.beatList.Add(beat);
            }
            return data;
        }

        /// <summary>
        /// params lets each call list any number of tracks, and the array passed becomes
        /// cfg.musicArr as it is.
        /// </summary>
        private static AudioManager.MusicCFG Group(GameManager.ThemeEnum theme, params AudioManager.MusicEnum[] tracks)
        {
            AudioManager.MusicCFG cfg = new AudioManager.MusicCFG();
            cfg.unlockedTheme = theme;
            cfg.musicArr = tracks;
            return cfg;
        }

        /// <summary>
        /// Builds the plane root at z -3 with its parts: a model with a propeller 0.5 ahead of it,
        /// three lights, a spot light carrying the airflow particles, and two tear emitters. It
        /// adds the physics, path and trigger components, then sets every part into the
        /// PlaneController's fields.
        /// </summary>
        private static PlaneController BuildPlane()
        {
            GameObject go = Kit.Root("Plane");
            go.transform.position = new Vector3(0, 0, -3);
            GameObject model = Kit.Child(go, "Model");
            model.AddComponent<MeshRenderer>();
            GameObject propellor = Kit.Child(model, "Propellor", new Vector3(0, 0, 0.5f));
            MeshRenderer propRenderer = propellor.AddComponent<MeshRenderer>();
            propRenderer.sharedMaterial = Kit.Material("PlaneMat");
            Light light1 = Kit.Child(go, "Light1").AddComponent<Light>();
            Light light2 = Kit.Child(go, "Light2").AddComponent<Light>();
            Light point = Kit.Child(go, "PointLight").AddComponent<Light>();
            GameObject spot = Kit.Child(go, "SpotLight");
            Light spotLight = spot.AddComponent<Light>();
            ParticleSystem airflow = Kit.Particle(spot, "Airflow");
            ParticleSystem tearsL = Kit.Particle(go, "TearsL");
            ParticleSystem tearsR = Kit.Particle(go, "TearsR");
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>();
            go.AddComponent<splineMove>();
            go.AddComponent<PlaneTrigger>();

            // PlaneController is added after every child it refers to exists, so each field below
            // is set from an object already made.
            PlaneController pc = go.AddComponent<PlaneController>();
            pc.burst = Kit.ParticlePrefab("Burst");
            pc.endParticle = Kit.ParticlePrefab("EndParticle");
            pc.rewindSpeedAccEase = DG.Tweening.Ease.InQuad;
            pc.rotationSpeed = 150f;
            pc.yMoveSpeed = 8f;
            pc.axisFactor = 0.3f;
            pc.planeLight1 = light1;
            pc.planeLight2 = light2;
            pc.planeModel = model.transform;
            pc.pointLight = point;
            pc.propellor = propellor.transform;
            pc.spotLight = spotLight;
            pc.spotLightParticle = airflow;
            // The tears array order is left then right.
            pc.tearsParticles = new[] { tearsL, tearsR };
            // The start and end markers are separate roots rather than children of the plane, so
            // moving the plane leaves them in place.
            pc.startPoint = Kit.Root("StartPoint").transform;
            pc.endPoint = Kit.Root("EndPoint").transform;
            pc.redPlane = Kit.Texture("PlaneRed");
            pc.yellowPlane = Kit.Texture("PlaneYellow");
            return pc;
        }

        /// <summary>
        /// Obstacle prefabs and level tables come from FlyObstacles. The spawner also gets four
        /// fixed placements, each a position plus a rotation.
        /// </summary>
        private static void BuildObstacles()
        {
            CollisionContainer container = Kit.Root("CollisionContainer").AddComponent<CollisionContainer>();
            container.collisionMaterail = Kit.Material("CollisionMat");
            container.collisionArr = FlyObstacles.MakeAll();
            container.collisionLevelArr = FlyObstacles.Levels();

            CollisionSpawner spawner = Kit.Root("CollisionSpawner").AddComponent<CollisionSpawner>();
            // Where the touch guide places its first obstacles: up, down, turned left, turned right.
            spawner.guideCollisionArr = new[]
            {
                Placement(new Vector3(0, 2, 0), Vector3.zero),
                Placement(new Vector3(0, -2, 0), Vector3.zero),
                Placement(Vector3.zero, new Vector3(0, 0, 45)),
                Placement(Vector3.zero, new Vector3(0, 0, -45)),
            };
        }

        /// <summary>
        /// Packs a position and an Euler rotation into the struct that the spawner's guide array
        /// holds.
        /// </summary>
        private static KTransform.SimpleTrans Placement(Vector3 pos, Vector3 rot)
        {
            KTransform.SimpleTrans t = new KTransform.SimpleTrans();
            t.pos = pos;
            t.rot = rot;
            return t;
        }

        /// <summary>
        /// Sets up FlowText on a prefab object and hands it to TextSpawner as the prefab it spawns.
        /// Separately, it places one intro text directly in the scene.
        /// </summary>
        private static void BuildTexts()
        {
            GameObject prefab = EngineHost.CreatePrefab("FlowText");
            TMPro.TextMeshPro tmp = prefab.AddComponent<TMPro.TextMeshPro>();
            tmp.fontSharedMaterial = Kit.Material("TextMat");
            FlowText flow = prefab.AddComponent<FlowText>();
            // FlowText is given the TextMeshPro added just above, on the same prefab object.
            flow.TMPRO = tmp;
            flow.disParticle = Kit.ParticlePrefab("TextDust");
            TextSpawner spawner = Kit.Root("TextSpawner").AddComponent<TextSpawner>();
            spawner.prefab = flow;

            // A text that waits in the tunnel and drains away as the camera reaches it.
            GameObject holder = Kit.Root("IntroText");
            // z 40 is 43 units ahead of the plane's starting depth of -3.
            holder.transform.position = new Vector3(0, 1, 40);
            GameObject text = Kit.Child(holder, "Text");
            TMPro.TextMeshPro introTmp = text.AddComponent<TMPro.TextMeshPro>();
            introTmp.text = "Weltavex";
            MeshRenderer renderer = text.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = Kit.Material("IntroTextMat");
            FlowTextUnderCollision under = text.AddComponent<FlowTextUnderCollision>();
            under.particle = Kit.ParticlePrefab("IntroDust");
        }

        /// <summary>
        /// Creates three backgrounds under one root (Void, Tunnel, DeepSea) and four particle sets
        /// under another. A single RenderManager then ties each background, fog setting and
        /// particle set to a theme. Only the Tunnel background has a special component, with a ring
        /// prefab and a ghost-plane prefab.
        /// </summary>
        private static void BuildRender()
        {
            GameObject bgs = Kit.Root("Backgrounds");
            GameObject voidBg = Kit.Child(bgs, "Void");
            Kit.Child(voidBg, "Stars").AddComponent<MeshRenderer>();
            Background voidBackground = voidBg.AddComponent<Background>();

            GameObject tunnelBg = Kit.Child(bgs, "Tunnel");
            Kit.Child(tunnelBg, "TunnelWall").AddComponent<MeshRenderer>();
            TunnelBackground tunnel = tunnelBg.AddComponent<TunnelBackground>();
            tunnel.ringMaterial = Kit.Material("RingMat");
            GameObject ring = EngineHost.CreatePrefab("Ring");
            // The ring prefab shares the same material object as tunnel.ringMaterial, so a
            // property change on one shows on both.
            ring.AddComponent<MeshRenderer>().sharedMaterial = tunnel.ringMaterial;
            tunnel.ringPrefab = ring;
            GameObject ghost = EngineHost.CreatePrefab("GhostPlane");
            Kit.Child(ghost, "Model").AddComponent<MeshRenderer>();
            ghost.AddComponent<GhostPlaneMove>();
            tunnel.ghostPlanePrefab = ghost;
            tunnel.ghostPlaneFlag = true;

            GameObject seaBg = Kit.Child(bgs, "DeepSea");
            Kit.Child(seaBg, "Water").AddComponent<MeshRenderer>();
            Background seaBackground = seaBg.AddComponent<Background>();

            // Particle sets, one a theme and one for the rain track; they keep to the plane's
            // depth during a round.
            GameObject particles = Kit.Root("Particles");
            FollowByGameStatus byStatus = particles.AddComponent<FollowByGameStatus>();
            byStatus.followStatus = GameManager.GameStatusEnum.Gaming;
            List<RenderManager.ParticleCFG> sets = new List<RenderManager.ParticleCFG>();
            sets.Add(ParticleSet(particles, "Dust", GameManager.ThemeEnum.Void));
            sets.Add(ParticleSet(particles, "Sparks", GameManager.ThemeEnum.Tunnel));
            sets.Add(ParticleSet(particles, "Bubbles", GameManager.ThemeEnum.DeepSea));
            // ParticleSet is reused with ThemeEnum.Null, then the theme list is emptied and the
            // set is bound to the rain track through basedOnMusic and its music list instead.
            RenderManager.ParticleCFG rain = ParticleSet(particles, "RainDrops", GameManager.ThemeEnum.Null);
            rain.theme = new GameManager.ThemeEnum[0];
            rain.basedOnMusic = true;
            rain.music = new[] { AudioManager.MusicEnum.rain };
            sets.Add(rain);

            RenderManager render = Kit.Root("RenderManager").AddComponent<RenderManager>();
            render.backgroundArr = new[]
            {
                Theme(voidBackground, GameManager.ThemeEnum.Void),
                Theme(tunnel, GameManager.ThemeEnum.Tunnel),
                Theme(seaBackground, GameManager.ThemeEnum.DeepSea),
            };
            // Fog per theme, given as color scale, normal start, normal end and nearest end. For
            // example, DeepSea fog starts at 0 and ends at 130, or at 50 at its nearest, with its
            // color scaled by 0.6.
            render.CFGArr = new[]
            {
                RenderConfig(GameManager.ThemeEnum.Void, 0.75f, 10, 190, 70),
                RenderConfig(GameManager.ThemeEnum.Tunnel, 0.75f, 5, 160, 60),
                RenderConfig(GameManager.ThemeEnum.DeepSea, 0.6f, 0, 130, 50),
            };
            // Each color type gets a pair of limit colors, and ColorDef enables all eight.
            render.colorDefineArr = new[]
            {
                ColorDef(RenderManager.ColorTypeEnum.red, new Color(1f, 0.2f, 0.2f), new Color(1f, 0.35f, 0.3f)),
                ColorDef(RenderManager.ColorTypeEnum.orange, new Color(1f, 0.5f, 0.1f), new Color(1f, 0.6f, 0.2f)),
                ColorDef(RenderManager.ColorTypeEnum.yellow, new Color(1f, 0.9f, 0.2f), new Color(1f, 1f, 0.4f)),
                ColorDef(RenderManager.ColorTypeEnum.green, new Color(0.3f, 1f, 0.3f), new Color(0.5f, 1f, 0.4f)),
                ColorDef(RenderManager.ColorTypeEnum.cyan, new Color(0.2f, 1f, 1f), new Color(0.3f, 0.9f, 1f)),
                ColorDef(RenderManager.ColorTypeEnum.blue, new Color(0.2f, 0.4f, 1f), new Color(0.3f, 0.5f, 1f)),
                ColorDef(RenderManager.ColorTypeEnum.purple, new Color(0.6f, 0.3f, 1f), new Color(0.8f, 0.3f, 1f)),
                ColorDef(RenderManager.ColorTypeEnum.white, new Color(1f, 1f, 1f), new Color(0.95f, 0.95f, 0.95f)),
            };
            render.particleCFGArr = sets.ToArray();
        }

        /// <summary>
        /// Makes a child named after the set that holds two particle systems, NAME+"Near" and
        /// NAME+"Far", such as DustNear and DustFar. It gives the set one theme and an empty music
        /// list.
        /// </summary>
        private static RenderManager.ParticleCFG ParticleSet(GameObject parent, string name, GameManager.ThemeEnum theme)
        {
            GameObject set = Kit.Child(parent, name);
            RenderManager.ParticleCFG cfg = new RenderManager.ParticleCFG();
            cfg.theme = new[] { theme };
            cfg.music = new AudioManager.MusicEnum[0];
            cfg.particleArr = new[] { Kit.Particle(set, name + "Near"), Kit.Particle(set, name + "Far") };
            return cfg;
        }

        private static RenderManager.ThemeCFG Theme(Background bg, GameManager.ThemeEnum theme)
        {
            RenderManager.ThemeCFG cfg = new RenderManager.ThemeCFG();
            cfg.background = bg;
            cfg.theme = theme;
            return cfg;
        }

        /// <summary>
        /// The arguments map in order to fogColorScale, normalFogStart, normalFogEnd and
        /// nearestFogEnd.
        /// </summary>
        private static RenderManager.RenderCFG RenderConfig(GameManager.ThemeEnum theme, float scale, float start, float end, float nearest)
        {
            RenderManager.RenderCFG cfg = new RenderManager.RenderCFG();
            cfg.theme = theme;
            cfg.fogColorScale = scale;
            cfg.normalFogStart = start;
            cfg.normalFogEnd = end;
            cfg.nearestFogEnd = nearest;
            return cfg;
        }

        /// <summary>
        /// Every definition built here comes out enabled. a and b become limit1 and limit2.
        /// </summary>
        private static RenderManager.ColorDefine ColorDef(RenderManager.ColorTypeEnum type, Color a, Color b)
        {
            RenderManager.ColorDefine def = new RenderManager.ColorDefine();
            def.colorType = type;
            def.enable = true;
            def.limit1 = a;
            def.limit2 = b;
            return def;
        }
    }
}
