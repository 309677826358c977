/*
 * Builds towers when a tower choice is dragged onto a tower place, and removes, sells or upgrades
 * a placed tower. DragTower starts a drag by setting the shared TouchBridge.DragConsumed flag and
 * showing every tower place. Update then shows a range preview over the free place under the
 * pointer and, on mouse release, clears the flag and calls PlaceTowerOn. Gold is read and changed
 * through the GameBase on the main camera, and every spend or refund posts a notification.
 * TowerGrade works on the tower under GameBase.gradeTrf and swaps upgrade prefabs loaded from
 * Resources by base id and grade.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerDragUI : MonoBehaviour
{

    /// <summary>
    /// Base id of the tower being dragged. DragTower sets it, and both the preview and the
    /// placement use it.
    /// </summary>
    public int tid;

    /// <summary>
    /// -1 means no preview exists yet. It is compared with tid so the preview is rebuilt only when
    /// the dragged tower changes.
    /// </summary>
    private int shownSpotAreaTowerId = -1;

    private GameObject spotAreaInstance;

    /// <summary>
    /// Set when a tower is placed during tutorial state 1. DragTower then blocks further drags
    /// until the tutorial reaches state 3.
    /// </summary>
    public bool tutTowerAdded;

    void Start()
    {
        // Tower places stay hidden until a drag shows them.
        GameObject[] towerPlaces = GameObject.FindGameObjectsWithTag("TowerPlace");

        foreach (GameObject towerPlace in towerPlaces)
        {
            towerPlace.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    void Update()
    {
        // On release during a drag, the flag is cleared before placing, so the drag ends even if
        // the placement is refused.
        if (Input.GetMouseButtonUp(0) && GameObject.Find("Bridges").GetComponent<TouchBridge>().DragConsumed)
        {
            GameObject.Find("Bridges").GetComponent<TouchBridge>().DragConsumed = false;
            PlaceTowerOn(tid, Input.mousePosition.x, Input.mousePosition.y);
        }
        else if (GameObject.Find("Bridges").GetComponent<TouchBridge>().DragConsumed)
        {
            RaycastHit hit = new RaycastHit();

            // Casts a ray from the pointer up to 100 units on the Default layer. Only a hit tagged
            // TowerPlace counts.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100, LayerMask.GetMask("Default")) && hit.transform.tag == "TowerPlace")
            {
                if (!hit.transform.GetComponent<TowerPlace>().consumed)
                {
                    if (shownSpotAreaTowerId != tid)
                    {
                        GameObject spotAreaTemp = GameObject.Find("SpotAreaTemp");

                        if (spotAreaTemp != null)
                        {
                            Destroy(spotAreaTemp);
                        }

                        // The range mesh comes from the dragged tower's grade-0 upgrade prefab.
                        // Its SpotAreaDisplay child is cloned, so the prefab itself is left
                        // unchanged.
                        GameObject go = (GameObject)Resources.Load("Upgrades/upgrade_" + tid + "_0");
                        Transform SpotArea = go.transform.FindChild("SpotAreaDisplay");

                        spotAreaInstance = Instantiate(SpotArea.gameObject);
                        spotAreaInstance.name = "SpotAreaTemp";
                        shownSpotAreaTowerId = tid;
                        spotAreaInstance.GetComponent<MeshRenderer>().enabled = true;
                    }

                    spotAreaInstance.GetComponent<MeshRenderer>().enabled = true;
                    // Keeps the preview over the hovered place, raised 2.66 units.
                    spotAreaInstance.transform.position = new Vector3(hit.transform.position.x, (hit.transform.position.y + 2.66f), hit.transform.position.z);
                }
                else
                {
                    // Over an occupied place the preview is hidden but kept, so it can show again
                    // without being rebuilt.
                    GameObject spotAreaTemp = GameObject.Find("SpotAreaTemp");

                    if (spotAreaTemp != null)
                    {
                        spotAreaTemp.GetComponent<MeshRenderer>().enabled = false;
                    }
                }
            }
            else
            {
                GameObject spotAreaTemp = GameObject.Find("SpotAreaTemp");

                if (spotAreaTemp != null)
                {
                    spotAreaTemp.GetComponent<MeshRenderer>().enabled = false;
                }
            }
        }
        else
        {
            // With no drag active, the preview is destroyed and the id reset, so the next drag
            // builds a new one.
            shownSpotAreaTowerId = -1;
            GameObject spotAreaTemp = GameObject.Find("SpotAreaTemp");

            if (spotAreaTemp != null)
            {
                Destroy(spotAreaTemp);
            }
        }
    }

    private void DragStart()
    {
        // Records the drag start time on TouchBridge.tsTime.
        GameObject.Find("Bridges").GetComponent<TouchBridge>().tsTime = Time.time;
    }

    public void TowerGrade(int action)
    {
        // The click sound plays even when the action is refused below. Action 0 removes the tower
        // with no refund, 1 sells it, 2 raises grade 0 to 1, 3 raises grade 1 to 2, and 4 does
        // nothing.
        FindObjectOfType<GameUI>().Click();

        // During tutorial state 1 every action is blocked.
        if (FindObjectOfType<TutorialUI>() != null && FindObjectOfType<TutorialUI>().currentState == 1)
        {
            return;
        }

        GameBase bs = Camera.main.GetComponent<GameBase>();

        Transform gradeTrf = bs.gradeTrf;

        switch (action)
        {
            case 0:
                // The place is freed so it can be built on again. The tower object is removed at
                // the end of the frame.
                gradeTrf.GetComponent<TowerPlace>().consumed = false;
                Destroy(bs.gradeTrf.GetChild(0).gameObject);
                break;
            case 1:
                int towerBaseId = bs.gradeTrf.GetChild(0).GetComponent<Tower>().TowerBaseId;
                // The refund is half the build cost, using integer division: base 1 (cost 110)
                // sells for 55.
                int cost = GetCost(towerBaseId) / 2;
                bs.AddGold(cost);
                GameObject.Find("Notificator").GetComponent<Notificator>().AddNotification("+" + cost + "", Color.green);
                gradeTrf.GetComponent<TowerPlace>().consumed = false;
                Destroy(bs.gradeTrf.GetChild(0).gameObject);
                break;
            case 2:

                int nextGradeId = 1;

                int tBaseId = gradeTrf.GetChild(0).GetComponent<Tower>().TowerBaseId;
                int tGradeId = gradeTrf.GetChild(0).GetComponent<Tower>().GradeId;

                // Only a grade-0 tower can take this step. At grade 1 or higher the method returns
                // with no charge.
                if (tGradeId >= nextGradeId)
                {
                    return;
                }

                // The price comes from GetGradeCost, e.g. base 2 at grade 1 costs 270. Too little
                // gold refuses the upgrade.
                int cost1 = GetGradeCost(tBaseId, nextGradeId);

                if (bs.Gold < cost1)
                {
                    return;
                }

                // In tutorial state 2 the game pauses and panel tutorialD opens, and the upgrade
                // still goes ahead.
                if (FindObjectOfType<TutorialUI>() != null && FindObjectOfType<TutorialUI>().currentState == 2)
                {
                    Time.timeScale = 0f;
                    FindObjectOfType<TutorialUI>().tutorialD.SetActive(true);
                }

                bs.WithdrawGold(cost1);
                GameObject.Find("Notificator").GetComponent<Notificator>().AddNotification("-" + cost1 + "", Color.red);
                // Unity names instances with a "(Clone)" suffix, so the current grade's model is
                // found by its prefab name plus that suffix.
                Transform tchild = gradeTrf.GetChild(0).FindChild("upgrade_" + tBaseId + "_" + tGradeId + "(Clone)");
                Destroy(tchild.gameObject);
                GameObject result = (GameObject)Instantiate(Resources.Load("Upgrades/upgrade_" + tBaseId + "_" + nextGradeId));
                result.transform.parent = gradeTrf.GetChild(0);
                result.transform.position = gradeTrf.GetChild(0).position;
                // Keeps the new model's local x and z and sets its height to the tower's posY.
                result.transform.localPosition = new Vector3(result.transform.localPosition.x, gradeTrf.GetChild(0).GetComponent<Tower>().posY, result.transform.localPosition.z);
                gradeTrf.GetChild(0).GetComponent<Tower>().GradeId = nextGradeId;
                break;
            case 3:
                int nextGradeId1 = 2;

                int tBaseId2 = gradeTrf.GetChild(0).GetComponent<Tower>().TowerBaseId;
                int tGradeId2 = gradeTrf.GetChild(0).GetComponent<Tower>().GradeId;

                // Grade 2 can be reached only from exactly grade 1.
                if (tGradeId2 != nextGradeId1 - 1)
                {
                    return;
                }

                int cost2 = GetGradeCost(tBaseId2, nextGradeId1);

                if (bs.Gold < cost2)
                {
                    return;
                }

                bs.WithdrawGold(cost2);
                GameObject.Find("Notificator").GetComponent<Notificator>().AddNotification("-" + cost2 + "", Color.red);
                Transform tchild1 = gradeTrf.GetChild(0).FindChild("upgrade_" + tBaseId2 + "_" + tGradeId2 + "(Clone)");
                Destroy(tchild1.gameObject);
                GameObject result1 = (GameObject)Instantiate(Resources.Load("Upgrades/upgrade_" + tBaseId2 + "_" + nextGradeId1));
                result1.transform.parent = gradeTrf.GetChild(0);
                result1.transform.position = gradeTrf.GetChild(0).position;
                result1.transform.localPosition = new Vector3(result1.transform.localPosition.x, gradeTrf.GetChild(0).GetComponent<Tower>().posY, result1.transform.localPosition.z);
                gradeTrf.GetChild(0).GetComponent<Tower>().GradeId = nextGradeId1;
                break;
            case 4:
                break;
        }
    }

    /// <summary>
    /// Returns the price of reaching grade gid for base tid. Grade 0 is free, and grade 2 always
    /// costs 50 more than grade 1 (base 0: 50 then 100). An unknown tid or gid gives 0.
    /// </summary>
    private int GetGradeCost(int tid, int gid)
    {
        switch (tid)
        {
            case 0:
                switch (gid)
                {
                    case 0: return 0;
                    case 1: return 50;
                    case 2: return 100;
                }
                break;
            case 1:
                switch (gid)
                {
                    case 0: return 0;
                    case 1: return 160;
                    case 2: return 210;
                }
                break;
            case 2:
                switch (gid)
                {
                    case 0: return 0;
                    case 1: return 270;
                    case 2: return 320;
                }
                break;
            case 3:
                switch (gid)
                {
                    case 0: return 0;
                    case 1: return 490;
                    case 2: return 540;
                }
                break;
            case 4:
                switch (gid)
                {
                    case 0: return 0;
                    case 1: return 910;
                    case 2: return 960;
                }
                break;
            case 5:
                switch (gid)
                {
                    case 0: return 0;
                    case 1: return 1730;
                    case 2: return 1780;
                }
                break;
        }
        return 0;
    }

    private void PlaceTowerOn(int id, float x, float y)
    {
        // Every place is hidden first, so they disappear whether or not the drop succeeds.
        GameObject[] towerPlaces = GameObject.FindGameObjectsWithTag("TowerPlace");

        foreach (GameObject towerPlace in towerPlaces)
        {
            towerPlace.GetComponent<MeshRenderer>().enabled = false;
        }

        RaycastHit hit = new RaycastHit();

        // The ray uses the current pointer position. A drop off any tower place does nothing and
        // spends no gold.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100, LayerMask.GetMask("Default")) && hit.transform.tag == "TowerPlace")
        {
            // An occupied place or too little gold refuses the drop before any gold is taken.
            if (hit.transform.GetComponent<TowerPlace>().consumed)
            {
                return;
            }

            int cost = GetCost(id);
            GameBase bs = Camera.main.GetComponent<GameBase>();

            if (bs.Gold < cost)
            {
                return;
            }

            bs.WithdrawGold(cost);

            TutorialUI tutui = FindObjectOfType<TutorialUI>();

            // The first tower placed in tutorial state 1 marks the tutorial step and resumes time.
            if(tutui != null && tutui.currentState == 1)
            {
                tutTowerAdded = true;
                Time.timeScale = 1f;
            }

            GameObject.Find("Notificator").GetComponent<Notificator>().AddNotification("-" + cost + "", Color.red);

            // The tower prefab "Towers/twr_" plus id is parented to the place, which makes it the
            // place's child. TowerGrade later reaches the tower as that child.
            GameObject result = (GameObject)Instantiate(Resources.Load("Towers/twr_" + id));
            result.transform.parent = hit.transform;
            result.transform.position = hit.transform.position;

            GameObject GE = (GameObject)Instantiate(Resources.Load("Effects/Building"));
            GE.transform.parent = GameObject.Find("Effects").transform;
            GE.transform.position = hit.transform.position;

            // Marks the place taken, so later drops and previews treat it as occupied until it is
            // sold or removed.
            hit.transform.GetComponent<TowerPlace>().consumed = true;

            FindObjectOfType<GameUI>().Build();
        }
    }

    /// <summary>
    /// Build price by base id 0 to 5. Any other id costs 0.
    /// </summary>
    public int GetCost(int towerId)
    {
        int cost = 0;

        switch (towerId)
        {
            case 0:
                cost = 50;
                break;
            case 1:
                cost = 110;
                break;
            case 2:
                cost = 200;
                break;
            case 3:
                cost = 400;
                break;
            case 4:
                cost = 800;
                break;
            case 5:
                cost = 1600;
                break;
        }

        return cost;
    }

    /// <summary>
    /// Gold is checked here and again in PlaceTowerOn, because gold can change while the drag is
    /// under way.
    /// </summary>
    public void DragTower(int towerId)
    {
        if(tutTowerAdded)
        {
            TutorialUI tutui = FindObjectOfType<TutorialUI>();
            if (tutui != null && tutui.currentState < 3)
            {
                return;
            }
        }

        // Reads the paused flag from the GameUI on the object named EventSystem.
        bool paused = GameObject.Find("EventSystem").GetComponent<GameUI>().paused;

        if (paused)
        {
            return;
        }

        int cost = GetCost(towerId);
        GameBase bs = Camera.main.GetComponent<GameBase>();

        if (bs.Gold < cost)
        {
            return;
        }

        tid = towerId;

        GameObject.Find("Bridges").GetComponent<TouchBridge>().DragConsumed = true;

        // Occupied places get material txd_inpos and free places get txd_pos, both taken from the
        // ResourceStorage on the main camera.
        GameObject[] towerPlaces = GameObject.FindGameObjectsWithTag("TowerPlace");

        foreach (GameObject towerPlace in towerPlaces)
        {
            towerPlace.GetComponent<MeshRenderer>().enabled = true;

            if (towerPlace.GetComponent<TowerPlace>().consumed)
            {
                towerPlace.GetComponent<MeshRenderer>().material = Camera.main.GetComponent<ResourceStorage>().txd_inpos;
            }
            else
            {
                towerPlace.GetComponent<MeshRenderer>().material = Camera.main.GetComponent<ResourceStorage>().txd_pos;
            }
        }
    }
}
