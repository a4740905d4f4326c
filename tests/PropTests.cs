// Job 12: the stage props, in a stage built by the example's stage builder, meeting heads, players,
// bullets and debris through the stand-in's physics.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PropTests
    {
        /// <summary>Temple_I with player 1 alone; the first head has landed on the temple step.</summary>
        static Player Load()
        {
            Arena.Load(players: new[] { (1, 0, 0) });
            Game.Frames(60);
            return Game.Find<Player>();
        }

        static Rigidbody2D Body(string name) => GameObject.Find(name).GetComponent<Rigidbody2D>();

        [Fact]
        public void FrogSwallowsAHeadAndSpitsItWhenShotOrStomped()
        {
            Player p = Load();
            JumpPadScript frog = Game.Find<JumpPadScript>();
            Animator anim = frog.GetComponent<Animator>();
            Rigidbody2D head = Arena.Put(Body("Head"), -6, -4.4f);
            head.velocity = new Vector2(-20, 2);
            Game.Frames(2);
            Assert.True(frog.swallowedHead);
            Assert.Equal(frog.transform, head.transform.parent);
            Assert.Equal((RigidbodyType2D.Static, false, false), (head.bodyType, head.GetComponent<Collider2D>().enabled, head.GetComponent<HeadScript>().trail.enabled));
            Assert.Equal("frog_eat", anim.state);

            // Player 1 on the platform turns left and shoots the frog: a silent spit after 0.2 s.
            Arena.Put(p, -4.5f, -4.3f);
            Input.SetAxis("Horizontal_P1", -1);
            Game.Frames(2);
            Input.SetAxis("Horizontal_P1", 0);
            Game.Press("Fire1_P1");
            Game.Frames(3);
            Assert.Equal("frog_spit", anim.state);
            Assert.Equal(frog.transform, head.transform.parent);
            Game.Seconds(0.2f);
            Assert.Null(head.transform.parent);
            Assert.Equal((RigidbodyType2D.Dynamic, true, true), (head.bodyType, head.GetComponent<Collider2D>().enabled, head.GetComponent<HeadScript>().trail.enabled));
            Assert.Equal(6f, head.velocity.x, 3);
            Assert.InRange(head.velocity.y, 4, 6);
            Assert.Equal("head_launch", head.GetComponent<AudioSource>().clip.name);
            Assert.Equal(0, frog.GetComponent<AudioSource>().playCount);

            // Without a head a shot only plays the hit animation.
            Game.Seconds(0.1f);
            Game.Press("Fire1_P1");
            Game.Frames(3);
            Assert.Equal("frog_hit", anim.state);

            // A stomp spits a swallowed head with a croak; a head gone while swallowed idles the frog.
            Arena.Put(head, -6, -4.4f);
            Game.Frames(2);
            Arena.Put(p, -6, -4.3f);
            Game.Frames(2);
            Assert.Equal(("frog_spit", 1), (anim.state, frog.GetComponent<AudioSource>().playCount));
            Game.Seconds(0.3f);
            Assert.Null(head.transform.parent);
            Arena.Put(head, -6, -4.4f);
            Game.Frames(2);
            Object.Destroy(head.gameObject);
            Game.Frames(31);
            Assert.Equal("frog_idle", anim.state);
            Assert.False(frog.swallowedHead);

            // A frog mirrored by its scale spits the other way.
            JumpPadScript flipped = Object.Instantiate(frog);
            flipped.transform.localScale = new Vector3(-1, 1, 1);
            Game.Frames(1);
            Assert.Equal(new Vector2(-1, 1), flipped.headSpitDirection);
        }

        [Fact]
        public void PortalsMoveHeadsAndDebrisBoostOnlyFromTheBoosterAndDestroyBullets()
        {
            Player p = Load();
            Rigidbody2D head = Arena.Put(Body("Head"), 12.5f, -1);
            head.velocity = new Vector2(3, 1);
            Game.Frames(2);
            Assert.InRange(head.transform.position.x, -3.5f, -3.3f);
            Assert.Equal(3f, head.velocity.x);
            Assert.True(head.GetComponent<HeadScript>().trail.enabled);
            Assert.True(GameObject.Find("PortalA").GetComponent<PortalController>().sparks.isPlaying);
            Assert.True(GameObject.Find("PortalB").GetComponent<PortalController>().sparks.isPlaying);

            // The booster sends the head out with its boost alone, after the frame.
            Arena.Put(head, -6, 4);
            head.velocity = new Vector2(-5, -5);
            Game.Frames(2);
            Assert.Equal(11f, head.transform.position.x, 1);
            Assert.Equal(RigidbodyType2D.Dynamic, head.bodyType);
            Assert.Equal(0f, head.velocity.x);
            Assert.InRange(head.velocity.y, 7, 7.5f);
            Assert.True(head.GetComponent<HeadScript>().trail.enabled);
            Assert.Equal(2, PlayerPrefs.GetInt("stat_headsteleported"));

            // Debris gets two thirds of the head boost and is teleported once only.
            Rigidbody2D gun = Arena.Put(Body("SoloGun"), -6, 4);
            Game.Frames(2);
            Assert.Equal((11f, "Untagged"), (gun.transform.position.x, gun.tag));
            Assert.InRange(gun.velocity.y, 9.5f, 10);
            Arena.Put(gun, 12.5f, -1);
            Game.Frames(2);
            Assert.Equal(12.5f, gun.transform.position.x, 1);
            Assert.Equal(1, PlayerPrefs.GetInt("stat_gunsteleported"));

            Object.Instantiate(p.bullet, new Vector3(12.5f, -1, 0), Quaternion.identity);
            Game.Frames(2);
            Assert.Equal(0, Arena.Count("Bullet(Clone)"));
        }

        [Fact]
        public void FastHeadsLeaveSplatsScaledBySpeedAndTurnedToTheWall()
        {
            Load();
            Rigidbody2D head = Arena.Put(Body("Head"), -15.6f, 0);
            head.velocity = new Vector2(-10, -1.5f);
            Game.Frames(10);
            Assert.Equal(0, Arena.Count("BloodSplat(Clone)"));

            Arena.Put(head, 15.6f, 0);
            head.velocity = new Vector2(10, 9);
            for (int i = 0; i < 10 && Arena.Count("BloodSplat(Clone)") == 0; i++) Game.Frames(1);
            Transform splat = Object.FindObjectsOfType<Transform>().Single(t => t.name == "BloodSplat(Clone)");
            float speed = head.velocity.magnitude;
            Assert.InRange(speed, 8, 9);
            Assert.Equal(0.3f + speed / 20, splat.localScale.x, 3);
            Assert.Equal(0.2f + speed / 20, splat.localScale.y, 3);
            Assert.Equal(16f, splat.position.x, 2);
            Vector3 down = splat.rotation * Vector3.down;
            Assert.Equal((1.0, 0.0), (System.Math.Round(down.x, 3), System.Math.Round(down.y, 3) + 0));
        }

        [Fact]
        public void ZonesSizeTheirParticlesScrollersWrapAndTheGunFlipsInGravity()
        {
            Load();
            // Radius half the zone's width, speed its height, ten particles a second a unit of width.
            foreach (string zone in new[] { "WindZone", "GravityZone" })
            {
                ParticleSystem ps = GameObject.Find(zone).GetComponentInChildren<ParticleSystem>();
                Vector3 scale = GameObject.Find(zone).transform.localScale;
                Assert.Equal((scale.x / 2, scale.y, scale.x * 10), (ps.shape.radius, ps.velocityOverLifetime.speedModifier.constant, ps.emission.rateOverTime.constant));
                Assert.Equal(0f, GameObject.Find(zone).GetComponent<SpriteRenderer>().color.a);
            }

            // Clouds drift left and jump two widths right once a full width off to the left.
            Rigidbody2D clouds = Body("Clouds");
            Assert.Equal(new Vector2(-0.5f, 0), clouds.velocity);
            Arena.Put(clouds, -19.9f, 7);
            Game.Frames(2);
            Assert.InRange(clouds.transform.position.x, -20, -19.9f);
            Arena.Put(clouds, -20.05f, 7);
            Game.Frames(1);
            Assert.InRange(clouds.transform.position.x, 19.9f, 19.96f);

            // The loose gun's gravity flips in the gravity zone and back out of it.
            Rigidbody2D gun = Arena.Put(Body("SoloGun"), -2, 4.5f);
            Game.Frames(2);
            Assert.Equal(-1f, gun.gravityScale);
            Arena.Put(gun, 10, 0);
            Game.Frames(2);
            Assert.Equal(1f, gun.gravityScale);

            // The play-ball text of the head's landing goes after one real second, paused or not.
            GameObject text = Game.Find<TempleStepController>().playBallText;
            Game.Seconds(1);
            Assert.False(text.activeSelf);
            Arena.Put(Body("Head"), 0, -6);
            for (int i = 0; i < 30 && !text.activeSelf; i++) Game.Frames(1);
            Assert.True(text.activeSelf);
            Time.timeScale = 0;
            Game.Frames(55);
            Assert.True(text.activeSelf);
            Game.Frames(6);
            Assert.False(text.activeSelf);
        }

        [Fact]
        public void ScorePanelFadesWhileAPlayerIsUnderItAndBackWhenEmpty()
        {
            Load();
            CanvasGroup panel = GameObject.Find("ScorePanel").GetComponent<CanvasGroup>();
            Assert.Equal(1f, panel.alpha);
            var body = new GameObject("Body", typeof(BoxCollider2D)) { layer = Example.Layers.Player };
            Arena.Put(body.transform, 0, 7.5f);
            Game.Frames(9);
            Assert.InRange(panel.alpha, 0.3f, 0.8f);
            Game.Seconds(0.3f);
            Assert.Equal(0f, panel.alpha);
            Arena.Put(body.transform, 0, 0);
            Game.Seconds(0.4f);
            Assert.Equal(1f, panel.alpha);
        }
    }
}
