/*
 * Lets the animations of character and enemy prefabs be previewed by clicking. Start wires
 * ClickEvent handlers onto the two containers and onto two buttons found by name, then spawns the
 * first prefab of each kind. Clicking a container steps a stored state through CharacterState or
 * EnemyState, wrapping after the last member, and plays the animator state that has that enum
 * name. The next buttons advance an index that wraps around and replace the spawned prefab.
 */
using UnityEngine;
using Elnedor.Unity.Utilities;

public class TestAnimationController : MonoBehaviour {

    [SerializeField] private GameObject characterContainer;
    [SerializeField] private GameObject enemyContainer;
    /// <summary>
    /// The number of Ch prefabs to cycle through; a count of 4 cycles Ch001 to Ch004 and then wraps
    /// back to Ch001.
    /// </summary>
    [SerializeField] private int characterCount = 4;
    [SerializeField] private int enemyCount = 9;

    private int characterIndex = 0;
    private int enemyIndex = 0;

    private int fps;
    /// <summary>
    /// Kept across prefab switches, so a newly spawned character continues the cycle from the last
    /// state played.
    /// </summary>
    private CharacterState characterState;
    private EnemyState enemyState;

    private GameObject character;
    private GameObject enemy;

	// Use this for initialization
	void Start () {
        characterContainer.GetComponent<ClickEvent>().MouseDownEvent += OnCharacterClick;
        enemyContainer.GetComponent<ClickEvent>().MouseDownEvent += OnEnemyClick;

        // Buttons are looked up by exact GameObject name; GameObject.Find returns null if no such
        // object exists.
        GameObject button = GameObject.Find("Button_NextCharacter");
        button.GetComponent<ClickEvent>().MouseDownEvent += OnNextCharacterClick;
        button = GameObject.Find("Button_NextEnemy");
        button.GetComponent<ClickEvent>().MouseDownEvent += OnNextEnemyClick;

        CreateCharacter();
        CreateEnemy();
	}
	
	// Update is called once per frame
	void Update () {
        if (character == null) {
            return;
        }
        fps = (fps + 1) % Application.targetFrameRate;
	}

    void CreateCharacter() {
        if (null != character) {
            Destroy(character);
        }
        // ToString("000") pads the number to three digits, so index 0 gives Ch001.
        string characterFolder = "Ch" + (characterIndex + 1).ToString("000");
        var prefab = Resources.Load<GameObject>("Prefabs/Characters/" + characterFolder);
        character = Instantiate(prefab);
        character.transform.parent = characterContainer.transform;
        character.transform.localPosition = Vector3.zero;
        character.name = "Ch" + (characterIndex + 1).ToString("000");
    }

    void CreateEnemy() {
        if (null != enemy) {
            Destroy(enemy);
        }
        string enemyFolder = "En" + (enemyIndex + 1).ToString("000");
        var prefab = Resources.Load<GameObject>("Prefabs/Enemies/" + enemyFolder);
        enemy = Instantiate(prefab);
        enemy.transform.parent = enemyContainer.transform;
        enemy.transform.localPosition = Vector3.zero;
        enemy.name = enemyFolder;
    }

    void OnCharacterClick(GameObject character) {
        characterState = EnumHelper.CircularNext(characterState);
        var animator = character.GetComponentInChildren<Animator>();
        // Animator state names must match the enum member names exactly.
        animator.Play(characterState.ToString());
    }

    void OnEnemyClick(GameObject enemy) {
        enemyState = EnumHelper.CircularNext(enemyState);
        var animator = enemy.GetComponentInChildren<Animator>();
        animator.Play(enemyState.ToString());
    }

    void OnNextCharacterClick(GameObject button) {
        characterIndex = (characterIndex + 1) % characterCount;
        CreateCharacter();
    }

    void OnNextEnemyClick(GameObject button) {
        enemyIndex = (enemyIndex + 1) % enemyCount;
        CreateEnemy();
    }
}
