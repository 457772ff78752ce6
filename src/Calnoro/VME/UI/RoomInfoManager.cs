/*
 * Shows a title and description panel for the active scene and toggles the toolbar's room-info
 * button. Start hooks the SceneController singleton's load and unload events, then runs the load
 * handler once for the scene already open. After each load, a switch on the scene name fills the
 * panel text and decides whether the button shows. If info exists, the panel opens five seconds
 * later. Before an unload, the pending display is cancelled and the panel hidden.
 */
using System.Collections;
using System.Collections.Generic;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Calnoro.VME.UI
{
    
    public class RoomInfoManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject uiCanvas;
        [SerializeField]
        private GameObject roomInfoPanel;

        /// <summary>
        /// Result of the last SetRoomInfo; the delayed display reads it, so a scene without an
        /// entry never opens the panel.
        /// </summary>
        private bool infoAvailable = false;
        
        // Start is called before the first frame update
        void Start()
        {
            Singleton<SceneController>.Instance.AfterSceneLoad += AfterSceneLoad;
            Singleton<SceneController>.Instance.BeforeSceneUnload += BeforeSceneUnload;
            // Run once here for the scene already active at Start; the subscriptions above cover
            // later loads.
            AfterSceneLoad();
        }

        private void OnDestroy()
        {
            // Unsubscribing is skipped when the singleton instance tests false, as it may during
            // teardown.
            if (Singleton<SceneController>.Instance)
            {
                Singleton<SceneController>.Instance.AfterSceneLoad -= AfterSceneLoad;
                Singleton<SceneController>.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
        }

        void AfterSceneLoad()
        {
            SetRoomInfo();
            // The text is set now, but the panel appears only after the delay. If the scene
            // unloads first, BeforeSceneUnload stops the coroutine, so the old scene's panel never
            // opens.
            StartCoroutine(DelayDisplayRoomInfo());
        }

        void BeforeSceneUnload()
        {
            // This component starts no coroutine other than DelayDisplayRoomInfo, so this cancels
            // just that pending display.
            StopAllCoroutines();
            roomInfoPanel.SetActive(false);
        }

        IEnumerator DelayDisplayRoomInfo()
        {
            yield return new WaitForSeconds(5f);
        
            DisplayRoomInfo();
        }

        void SetRoomInfo()
        {
            // Reset first so that a scene name missing from the switch leaves the button hidden.
            // Because there is no default case, the text fields keep whatever the previous scene
            // wrote.
            infoAvailable = false;
            
            Scene scene = SceneManager.GetActiveScene();
            // Paths are relative to the panel; if a child is missing, Find returns null and the
            // GetComponent call throws.
            Text titleText = roomInfoPanel.transform.Find("Content/60%/Title").GetComponent<Text>();
            Text descriptionText = roomInfoPanel.transform.Find("Content/60%/Description").GetComponent<Text>();

            // Matches the exact, case-sensitive scene name, such as "Foyer". Each of the sixteen
            // listed names sets both texts and marks info available.
            switch(scene.name)
            {
                case "Foyer":
                    titleText.text = "迎宾馆 | Welcome Pavilion";
                    descriptionText.text = "以观看Valora中国十年变革视频开始 | Start by watching the Valora video of 10 Years of Change in China";
                    infoAvailable = true;
                    break;
                case "Interview Room":
                    titleText.text = "接见馆 | Interview Room";
                    descriptionText.text = "与行业专家洞悉商业和流行趋势 | Insights on commerce and current trends with industry leaders";
                    infoAvailable = true;
                    break;
                case "Chess Room":
                    titleText.text = "攻守馆 | Care or Dare Pavilion";
                    descriptionText.text = "深入分析您的品牌是进取、还是稳守 | Step inside to find out if your brand is Caring or Daring";
                    infoAvailable = true;
                    break;
                case "Gallery":
                    titleText.text = "图片隧道 | Photo Tunnel";
                    descriptionText.text = "透过Valora的镜头，用图片回顾中国过去十年的变化 | A pictorial journey of China over the last ten years through the lens of Valora photography";
                    infoAvailable = true;
                    break;
                case "Countdown Room":
                    titleText.text = "倒计时馆 | Countdown Pavilion";
                    descriptionText.text = "探究是谁创建Valora 2020 中国最具价值100强品牌 | Discover who’s made the Valora Top 100 Most Valuable Chinese Brands 2020";
                    infoAvailable = true;
                    break;
                case "China Dream Room":
                    titleText.text = "中国梦馆 | China Dream Pavilion";
                    descriptionText.text = "探索消费者和品牌的中国梦标志 | Discover the significance of the Chinese Dream for consumers and brands.";
                    infoAvailable = true;
                    break;
                case "Haier":
                    titleText.text = "海尔馆 | Haier Pavilion";
                    descriptionText.text = "观看Valora关于海尔成长的纪录片，海尔总裁周云杰访谈 | Watch the Valora documentary on the Haier journey and an interview with Mr. Zhou, President of Haier Group.";
                    infoAvailable = true;
                    break;
                case "Alibaba":
                    titleText.text = "阿里巴巴馆 | Alibaba Pavilion";
                    descriptionText.text = "观看Valora关于海阿里巴巴成长的纪录片，与麦克、依文思总裁的专访 | Watch the Valora documentary on the Alibaba story and exclusive interview with Mike Evans, President.";
                    infoAvailable = true;
                    break;
                case "Ping An":
                    titleText.text = "平安馆 | Ping An Pavilion";
                    descriptionText.text = "了解平安如何跻身世界上最大的金融服务机构之一 | Understand what makes Ping.An one of the largest financial service companies in the world.";
                    infoAvailable = true;
                    break;
                case "Report Room":
                    titleText.text = "档案馆 | Report Pavilion";
                    descriptionText.text = "Valora中国2020最具价值品牌100强报告 | Journey through the full Valora Top 100 Most Valuable Chinese Brands 2020 report .";
                    infoAvailable = true;
                    break;
                case "Water Room":
                    titleText.text = "10年的10堂课馆 | 10 Lessons for 10 Years Pavilion";
                    descriptionText.text = "进来看看100强品牌的数据 | How to build powerful and enduring Chinese brands.";
                    infoAvailable = true;
                    break;
                case "Data Room":
                    titleText.text = "数据中心 | Data Room";
                    descriptionText.text = "进来看看100强品牌活生生的数据 | Come inside and watch data from the Top 100 Brands come to life.";
                    infoAvailable = true;
                    break;
                case "Great Hall":
                    titleText.text = "中华大礼堂 | Great Hall of China";
                    descriptionText.text = "佘拉德 考普尔 科里士 爵士谈中国与世界，从Valora中国纪录片系列中对现今中国更深层次的了解 | Sir Sherard Cowper-Coles discusses China and the world. Find the Valora China documentary series for a deeper understanding of China today.";
                    infoAvailable = true;
                    break;
                case "10 Years":
                    titleText.text = "中国全球化10年馆 | 10 Years of China Going Global Pavilion";
                    descriptionText.text = "看大卫 罗福 谈去年中国最具价值品牌的概况 | Watch David Roth’s profiles of the most valuable Chinese brands from previous years.";
                    infoAvailable = true;
                    break;
                case "Eggshell Room":
                    titleText.text = "中国品牌全球化馆 | The China Brands Going Global Pavilion";
                    descriptionText.text = "了解一下中国品牌的全球化之路 | Find out how connected digital services can revolutionise the customer experience and help retail brands adapt to the new post pandemic world.";
                    infoAvailable = true;
                    break;
                case "Campus Foyer":
                    titleText.text = "Meridian校园 | Meridian Campus";
                    descriptionText.text = "参观Meridian校园 - 了解我们的代理人如何帮助中国企业建立品牌 | Visit the Meridian campus to find out more about our agencies and how they are helping build brands in China.";
                    infoAvailable = true;
                    break;
            }

            // The button is shown exactly when the room has info.
            // Path must match the canvas hierarchy; a missing child throws on gameObject.
            GameObject infoButton = uiCanvas.transform.Find("Main/Toolbar/Button (Room Info)").gameObject;
            infoButton.SetActive(infoAvailable);
        }

        private void DisplayRoomInfo()
        {
            // The coroutine runs whether or not the scene had an entry, so this check is what
            // keeps unlisted scenes from showing the panel.
            if (infoAvailable)
            {
                roomInfoPanel.SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
        
        }
    }
    
}
