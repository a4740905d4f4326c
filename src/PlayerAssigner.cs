using UnityEngine;

/// <summary>
/// Spawns the players chosen in preferences. Each gets its colour's animations, a head sprite and a
/// team spawn point, and is recorded in its team's slots.
/// </summary>
public class PlayerAssigner : MonoBehaviour
{
    public bool useDefaultControls = false;
    [Header("Head Sprites")]
    public Sprite[] heads = new Sprite[8];
    public Player player;
    [Header("Colour Based Animations")]
    public GameObject[] headShotDeath;
    public GameObject[] groundDeath;
    public RuntimeAnimatorController[] characterAnimatorController;
    public Transform[] spawnPoints;
    private int maxPlayers = 4;
    private Player[] players = new Player[4];

    int[] blueTeamPlayers = { -1, -1 };
    int[] redTeamPlayers = { -1, -1 };

    void Start()
    {
        // only spawn the bots vs. humans mode
        if (!useDefaultControls)
        {
            // spawn appriopriate amount of players
            for (int i = 0; i < maxPlayers; i++)
            {
                // A missing key reads as 0, so only an explicit -1 leaves a slot empty.
                if (PlayerPrefs.GetInt("Player" + (i + 1).ToString()) != -1)
                {
                    Spawn(i, false, false);
                }
            }
        }
    }

    /// <summary>
    /// i is the zero-based slot (0 to 3) and becomes playerId. In tutorial mode, properties use
    /// colour 0 and head 0, but SetAnimations still uses the stored colour.
    /// </summary>
    public void Spawn(int i, bool invincible, bool tutorial)
    {
        // create a new player
        Player newPlayer = Instantiate(player);
        // player prefs keys are numbered from 1
        int playerNo = i + 1;
        // get chosen properties from player prefs
        int playerColour = PlayerPrefs.GetInt("player" + playerNo.ToString() + "color");
        // Unset keys read as 0, so an unconfigured player gets colour 0 and head 0.
        int playerHead = PlayerPrefs.GetInt("player" + playerNo.ToString() + "head");
        // map buttons based on player no
        MapButtons(newPlayer, playerNo);
        // setup animations for their chosen colour
        SetAnimations(newPlayer, playerColour);
        // use the default colour and head for a first time player’s tutorial
        if (!tutorial)
        {
            // set variables not explicitly chosen
            SetProperties(newPlayer, i, invincible, playerColour, playerHead);
        }
        else
        {
            // set variables not explicitly chosen
            SetProperties(newPlayer, i, invincible, 0, 0);
        }
    }

    /// <summary>
    /// Any string other than "red" returns the blue array. The array itself is returned, so callers
    /// see later assignments.
    /// </summary>
    public int[] GetTeamPlayers(string colour)
    {
        if (colour == "red")
            return redTeamPlayers;
        else // blue standard
            return blueTeamPlayers;
    }

    /// <summary>
    /// These names must match axes defined in the Input Manager, or reading them throws at runtime.
    /// </summary>
    private void MapButtons(Player newPlayer, int playerNo)
    {
        // set player active
        newPlayer.gameObject.SetActive(true);
        // set new player keyboard and joystick buttons
        // axis format is Action_Player# e.g. Horizontal_P1
        newPlayer.horizontalAxis = "Horizontal_P" + playerNo.ToString();
        newPlayer.verticalAxis = "Vertical_P" + playerNo.ToString();
        // button format is Action_Player# e.g. Jump_P1
        newPlayer.jumpButton = "Jump_P" + playerNo.ToString();
        newPlayer.fireButton = "Fire1_P" + playerNo.ToString();
    }

    /// <summary>
    /// playerColour indexes all three arrays directly, so each needs an entry for every colour in
    /// use.
    /// </summary>
    private void SetAnimations(Player newPlayer, int playerColour)
    {
        // set player’s death animations based on their colour	
        newPlayer.groundDeath = groundDeath[playerColour];
        newPlayer.headShotDeath = headShotDeath[playerColour];
        // set player’s animation controller based on agent colour
        newPlayer.gameObject.GetComponent<Animator>().runtimeAnimatorController = characterAnimatorController[playerColour];
    }

    private void SetProperties(Player newPlayer, int i, bool invincible, int playerColour, int playerHead)
    {
        int[] blueTeamSpawns = { 0, 2 };
        int[] redTeamSpawns = { 1, 3 };
        // Integer Random.Range excludes the max, so the index is 0 or 1. Blue uses spawn points 0
        // or 2 and red uses 1 or 3, so spawnPoints needs at least four entries.
        int blueSpawnIndex = Random.Range(0, blueTeamSpawns.Length);
        int redSpawnIndex = Random.Range(0, redTeamSpawns.Length);
        // The float range is inclusive. The offset keeps two players on the same spawn point from
        // stacking exactly.
        float spawnSpread = Random.Range(-0.8f, 0.8f);

        // set agent’s spawn position based on colour
        if (playerColour == 0)
        {
            // Only colours 0 and 1 are moved to a spawn point.
            newPlayer.gameObject.transform.position = new Vector2(spawnPoints[blueTeamSpawns[blueSpawnIndex]].position.x + spawnSpread, spawnPoints[blueTeamSpawns[blueSpawnIndex]].position.y);
        }
        else if (playerColour == 1)
        {
            newPlayer.gameObject.transform.position = new Vector2(spawnPoints[redTeamSpawns[redSpawnIndex]].position.x + spawnSpread, spawnPoints[redTeamSpawns[redSpawnIndex]].position.y);
        }

        newPlayer.playerId = i;
        // Colour 0 gives team 1 (blue) and colour 1 gives team 2 (red); all even colours map to
        // team 1.
        int playerTeam = (playerColour % 2) + 1;

        // A -1 marks the first team slot as free. Otherwise the second slot is written, so a third
        // player on one team replaces the second.
        if (playerTeam == 1)
        {
            if (blueTeamPlayers[0] == -1)
            {
                blueTeamPlayers[0] = i;
            }
            else
            {
                blueTeamPlayers[1] = i;
            }
        }
        else
        {
            if (redTeamPlayers[0] == -1)
            {
                redTeamPlayers[0] = i;
            }
            else
            {
                redTeamPlayers[1] = i;
            }
        }

        newPlayer.playerTeam = playerTeam;
        // The prefab needs a child named "PlayerHead", and playerHead must be below heads.Length.
        newPlayer.gameObject.transform.Find("PlayerHead").GetComponent<SpriteRenderer>().sprite = heads[playerHead];

        // set agent’s sprite flip based on colour
        if (playerColour % 2 == 0)
        {
            // Even colours keep their facing and odd colours start flipped, the same split as the
            // team assignment.
            newPlayer.startFlipped = false;
        }
        else
        {
            newPlayer.startFlipped = true;
        }

        // Indexed by slot, so spawning twice into one slot replaces the stored reference.
        players[i] = newPlayer;
        newPlayer.invincible = invincible;
    }
}
