/*
 * Runs the end-of-level result panel. Start reads the round's catch count, level size and score
 * from GameManager, plus the level's stored best score and awarded keys, and turns them into
 * per-frame steps. Each Update calls computePaoMa to advance and cap the shown score, best score
 * and progress, then writes them to the texts and slider. When the shown progress reaches 30, 60
 * or 100 percent for an unlit key slot, a key image flies to the key counter, where keyMoveToCall
 * records the key. setLayerType picks the buttons for a passed or failed level.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuGameOver : MonoBehaviour
{
    public GameObject nextBtnObject;
    public GameObject videoBtnObject;
    public GameObject percentObject;
    public GameObject scoreObject;
    public GameObject warmTipObject;
    public GameObject bestScoreObject;
    public GameObject percentNumObject;
    public GameObject awardKeyImage;
    public GameObject keyCountObject;
    public Sprite keySelectTexture;
    public GameObject[] keysObjects;
    public GameObject testNumberObject;
    public GameObject testTimeObject;

    /// <summary>
    /// Shown values that count up each frame toward the round's results.
    /// </summary>
    int scoreCount = 0;
    int bestScoreCount = 0;
    float jinduPercentCnt = 0.0f;

    /// <summary>
    /// Per-frame steps set in Start; addBestScoreN is -1 when the best score is shown at once
    /// without counting.
    /// </summary>
    int addScoreN;
    int addBestScoreN;
    float addPercentN;
    /// <summary>
    /// One flag per key slot, true once lit, so each slot is awarded at most once.
    /// </summary>
    bool[] awardKeyTags;
    int awardKeyCnt;
    int curBestScore;
    // Use this for initialization
    void Start()
    {
        scoreCount = bestScoreCount = 0;
        jinduPercentCnt = 0.0f;
        int catchCnt = GameManager.Instance.curCatchCnt;
        int levelCnt = GameManager.Instance.curLevelCnt;
        int curScore = GameManager.Instance.curScore;
        // Levels are stored by 1-based number, hence curLevelIndex + 1.
        int awardKeyLvlCnt = GlobalValue.getAwardKeysByLvl(GlobalValue.curLevelIndex + 1);
        curBestScore = GlobalValue.getBestScoreByLvl(GlobalValue.curLevelIndex + 1);

        // Frames in about 1.5 seconds at the first frame's rate; deltaTime 0.02 gives 75, so a
        // score of 1500 counts up by 20 per frame.
        float countUpFrameCnt = 1.5f / Time.deltaTime;
        // Fraction of the level caught; 7 of 10 gives 0.7, which earns two stars below.
        float curPercent = catchCnt * 1.0f / levelCnt;
        addScoreN = (int)(curScore / countUpFrameCnt);
        addBestScoreN = (int)(curBestScore / countUpFrameCnt);
        addPercentN = curPercent / countUpFrameCnt;

        int starCnt = 0;
        if (curPercent >= 1.0f)
        {
            starCnt = 3;
        }
        else if (curPercent >= 0.6f)
        {
            starCnt = 2;
        }
        else if (curPercent >= 0.3f)
        {
            starCnt = 1;
        }

        GlobalValue.curGamePercent = curPercent;

        // Init three Keys
        if (awardKeyLvlCnt < starCnt)
        {
            awardKeyCnt = starCnt - awardKeyLvlCnt;
        }

        awardKeyTags = new bool[3];
        // Slots up to the stored key count start lit and flagged, so Update won't award them
        // again.
        for (int i = 0; i < 3; i++)
        {
            if (i + 1 <= awardKeyLvlCnt)
            {
                awardKeyTags[i] = true;
                keysObjects[i].GetComponent<Image>().sprite = keySelectTexture;
            }
            else
            {
                awardKeyTags[i] = false;
            }
        }

        // A score below countUpFrameCnt divides to 0; a step of 1 keeps it moving, and
        // computePaoMa caps it at the score.
        if (addScoreN < 1)
        {
            addScoreN = 1;
        }

        // GameOver has already saved a new best, so a score equal to it counts up too.
        if (curScore >= curBestScore)
        {
            if (addBestScoreN < 1)
            {
                addBestScoreN = 1;
            }
        }
        else
        {
            // A negative step makes computePaoMa set the shown best score straight to curBestScore
            // on the first frame.
            addBestScoreN = -1;
        }

        // Init keysCnt
        keyCountObject.GetComponent<Text>().text = "" + GlobalValue.allKeysCount;
    }

    public void setLayerType(bool isPassLevel, int curLevel)
    {
        if (isPassLevel)
        {
            nextBtnObject.SetActive(true);
            videoBtnObject.SetActive(false);
            if (curLevel >= GlobalValue.totalLevelCnt)
            {
                warmTipObject.SetActive(true);
            }
        }
        else
        {
            nextBtnObject.SetActive(false);
            int catchCnt = GameManager.Instance.curCatchCnt;
            int levelCnt = GameManager.Instance.curLevelCnt;

            // The video button needs the same 30 percent that earns one star.
            if (catchCnt * 1.0f / levelCnt >= 0.3f)
            {
                videoBtnObject.SetActive(true);
            }
            else
            {
                videoBtnObject.SetActive(false);
            }
        }
    }

    public void Update()
    {
        computePaoMa();
        Slider jinduBar = percentObject.GetComponent<Slider>();
        jinduBar.value = jinduPercentCnt;
        // Truncated to a whole percent; the key thresholds below compare against this integer.
        int progressValue = (int)(jinduPercentCnt * 100.0f);

        scoreObject.GetComponent<Text>().text = "" + scoreCount;
        bestScoreObject.GetComponent<Text>().text = "" + bestScoreCount;
        percentNumObject.GetComponent<Text>().text = "" + progressValue + "%";
        int[] keyPercentArray = { 30, 60, 100 };

        // 计算得到的奖励key数量
        for (int i = 0; i < 3; i++)
        {
            if ((progressValue >= keyPercentArray[i]) && (!awardKeyTags[i]))
            {
                awardKeyTags[i] = true;
                keysObjects[i].GetComponent<Image>().sprite = keySelectTexture;
                keysObjects[i].GetComponent<Image>().SetNativeSize();

                // The image starts on the key slot and moves to a point offset by -45 in x and -30
                // in y from the key counter; MoveTo raises actionOverCallEvent on arrival.
                GameObject keyAwardObject = Instantiate(awardKeyImage);
                keyAwardObject.transform.SetParent(transform);
                keyAwardObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                keyAwardObject.GetComponent<Image>().SetNativeSize();
                keyAwardObject.transform.position = keysObjects[i].transform.position;
                MoveTo moveAction = keyAwardObject.GetComponent<MoveTo>();
                moveAction.actionOverCallEvent += new MoveTo.ActionOverCall(keyMoveToCall);
                Vector3 toPos = keyCountObject.transform.position;
                toPos.x -= 45.0f;
                toPos.y -= 30.0f;

                moveAction.moveToPos(toPos);
            }
        }
    }

    /// <summary>
    /// Runs once per flown key when MoveTo reaches its target: removes the image and adds the key
    /// both to the total and to this level's awarded count.
    /// </summary>
    private void keyMoveToCall(GameObject keyObject)
    {
        Destroy(keyObject, 0.1f);
        GlobalValue.allKeysCount++;
        GlobalValue.setAwardKeysByLvl(GlobalValue.curLevelIndex + 1, GlobalValue.getAwardKeysByLvl(GlobalValue.curLevelIndex + 1) + 1);
    }

    private void computePaoMa()
    {
        int catchCnt = GameManager.Instance.curCatchCnt;
        int levelCnt = GameManager.Instance.curLevelCnt;

        scoreCount += addScoreN;
        bestScoreCount += addBestScoreN;
        jinduPercentCnt += addPercentN;
        if (scoreCount > GameManager.Instance.curScore)
        {
            scoreCount = GameManager.Instance.curScore;
        }
        if (addBestScoreN < 0 || bestScoreCount > curBestScore)
        {
            bestScoreCount = curBestScore;
        }
        // Progress stops at the exact caught fraction, so the slider and percent never overshoot.
        if (jinduPercentCnt >= catchCnt * 1.0f / levelCnt)
        {
            jinduPercentCnt = catchCnt * 1.0f / levelCnt;
        }
    }
}
