/*
 * Runs a fixed set of media-analysis checks against sample files and reports how closely each
 * analysis matches hand-written expectations. Start registers every case into three parallel lists
 * (names, expected TechnicalInfo, paths) that share one index, then builds one menu button per
 * name. A button calls DoTheTestNow, which shows the expected values and starts
 * RetrieveTechnicalInfo for that single case. The one-shot view instead runs AnalyseOneShot, which
 * analyses every case in turn and scores each in CompareResult. RetrieveTechnicalInfo resolves the
 * path, runs the analysis on a worker thread, and reads the display language from settings that
 * Init requests at startup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.AnalyseHelpers;
using Assets.Scripts.Helpers.AnalyseHelpers.MediaInfoHelpers;
using Assets.Scripts.Helpers.PathHelpers;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Button = UnityEngine.UI.Button;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Holds the scene-wide Instance and the UI references wired in the Inspector; the menu,
    /// details and one-shot views are switched so that only one of them is active at a time.
    /// </summary>
    public class TestMediaInfoComponent : MonoBehaviour
    {
        /// <summary>
        /// Start, BackToMenuView, InitDetailsView and InitOneShotView each activate exactly one of
        /// these three views and hide the other two.
        /// </summary>
        public GameObject MenuView;
        public GameObject DetailsView;
        public GameObject OneShotView;
        /// <summary>
        /// Prefab for one line of one-shot output; it must carry a Text component on its root,
        /// because ShowOutputOneShot reads it directly.
        /// </summary>
        public GameObject OutputOneShotPrefab;
        /// <summary>
        /// Template for the per-test buttons; it needs a Button component and a direct child named
        /// "Text" with a Text component, and BuildButtons deactivates it after cloning.
        /// </summary>
        public GameObject ButtonPrefab;
        
        public GameObject ButtonsContainer;
        
        /// <summary>
        /// ExpectedResultText and PathText are filled by DoTheTestNow; TrueResultText is
        /// overwritten by RetrieveTechnicalInfo in both the single-test and the one-shot flows.
        /// </summary>
        public Text ExpectedResultText;
        public Text TrueResultText;
        public Text PathText;
        
        /// <summary>
        /// TestsName, TechnicalsInfos and Paths are parallel lists: entry i in each describes the
        /// same case, so a case must be appended to all three together, as every Test method does.
        /// </summary>
        [HideInInspector]
        public List<string> TestsName;
        [HideInInspector]
        public List<TechnicalInfo> TechnicalsInfos;
        [HideInInspector]
        public List<string> Paths;
        /// <summary>
        /// Added at runtime by Start rather than assigned in the Inspector.
        /// </summary>
        [HideInInspector]
        public MediaInfoWorkerComponent MediaInfoWorker;

        /// <summary>
        /// Set in Start; a later instance's Start replaces it.
        /// </summary>
        public static TestMediaInfoComponent Instance;

        /// <summary>
        /// Running totals for the one-shot run: points earned and points possible, 11 per case.
        /// AnalyseOneShot resets both to zero before each run.
        /// </summary>
        private int _globalScore;
        private int _globalScoreMax;

        /// <summary>
        /// Every output line created by ShowOutputOneShot, kept so BackToMenuView can destroy them
        /// when leaving the one-shot view.
        /// </summary>
        public List<Transform> _outputs;
        
        public void Start()
        {
            DetailsView.SetActive(false);
            OneShotView.SetActive(false);
            
            MenuView.SetActive(true);

            Instance = this;
            MediaInfoWorker = gameObject.AddComponent<MediaInfoWorkerComponent>();
            
            // Init only starts the settings coroutine; the settings are stored when the request
            // completes, not before Start carries on.
            Init();
            
            // The lists are created before any Test method runs, since each one appends to them.
            TestsName = new List<string>();
            TechnicalsInfos = new List<TechnicalInfo>();
            Paths = new List<string>();
            _outputs = new List<Transform>();
            
            // Call order sets each case's index, the order of its button and its turn in the
            // one-shot run; 18 cases are registered here, giving a one-shot maximum of 18 × 11 =
            // 198.
            Testx264_1080p();
            Testx264_4K();
            Testx265_1080p();
            Testx265_1080p_500kbps();
            Testx265_4K();

            Test_1080p_Dolby_AC3_5p1();
            Test_Dolby_AC3_5p1();
            Test_Dolby_ATMOS();
            Test_Dolby_TrueHD_7p1();
            Test_DTS_HD_HRA();
            Test_DTS_X();
            Test_DVD_ISO();
            Test_LPCM();
            Test_M2TS();
            Test_Mov_Container();
            Test_MPEG_2();
            Test_VC_1_HDDVD();
            Test_VOB();
            
            // Runs last so that every registered name gets a button.
            BuildButtons();
        }

        public void LaunchRenvetec()
        {
            // Leaves this test scene by loading another scene by name; the name must match a scene
            // included in the build.
            UnityEngine.SceneManagement.SceneManager.LoadScene("RenvetecMediaCenter");
        }

        public void BackToMenuView()
        {
            DetailsView.SetActive(false);
            OneShotView.SetActive(false);
            
            MenuView.SetActive(true);
            
            // Destroys the one-shot output lines and empties the list, so the next one-shot run
            // starts with an empty view.
            foreach(var elem in _outputs)
                Destroy(elem.gameObject);
            _outputs.Clear();
        }

        public void InitDetailsView()
        {
            DetailsView.SetActive(true);
            OneShotView.SetActive(false);
            
            MenuView.SetActive(false);
        }

        public void InitOneShotView()
        {
            DetailsView.SetActive(false);
            OneShotView.SetActive(true);
            
            MenuView.SetActive(false);
            // This call returns at once; the run itself continues across many frames.
            StartCoroutine(AnalyseOneShot());
        }

        private IEnumerator AnalyseOneShot()
        {
            _globalScoreMax = _globalScore = 0;
            ShowOutputOneShot("Testing has started.");
            
            // Waits one frame so the start message is in place before the first analysis begins.
            yield return null;
            
            foreach (var elem in TestsName)
            {
                // IndexOf returns the first entry with this name, which matches the loop position
                // only while names are unique, as they are in Start.
                var i = TestsName.IndexOf(elem);
                TechnicalInfo result = null;
                // Waits for the analysis to finish; the callback stores its result, which stays
                // null if RetrieveTechnicalInfo exits before invoking it or the analysis produces
                // nothing.
                yield return StartCoroutine(RetrieveTechnicalInfo(i,k =>
                {
                    result = k;
                }));
                CompareResult(i, result);
                
                // One frame between cases lets the UI show each new output line before the next
                // analysis starts.
                yield return null;
            }
            
            ShowOutputOneShot("Final score : " + _globalScore + "/" + _globalScoreMax);
        }

        /// <summary>
        /// Scores one analysis against the expected entry at the same index: it starts at 11 and
        /// loses one point per differing field across the eleven compared fields, so the score
        /// ranges from 0 to 11. Example: if only Runtime and VideoFramerate differ, the case prints
        /// "failed" with 9/11. VideoColorDepth is displayed but not scored.
        /// </summary>
        private void CompareResult(int index, TechnicalInfo result)
        {
            var expectedResult = TechnicalsInfos[index];
            
            var isTestOk = true;
            var score = 11;

            // A missing result skips every field comparison and counts as 0 out of 11, while still
            // adding 11 to the maximum.
            if (result == null)
            {
                score = 0;
                ShowOutputOneShot("Test \"" + TestsName[index] + "\" has failed HARD. Score : " + score + "/11");
                _globalScore += score;
                _globalScoreMax += 11;
                return;
            }
            
            // Fields left unset in an expected entry keep TechnicalInfo's default value, so the
            // analysis must produce that same value to keep the point; string fields are compared
            // exactly, so "50.00" and "50.000" count as different.
            if (expectedResult.AudioChannels != result.AudioChannels)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.AudioCodec != result.AudioCodec)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.AudioFormatProfile != result.AudioFormatProfile)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.AudioLanguages != result.AudioLanguages)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.Container != result.Container)
            {
                score--;
                isTestOk = false;
            }
            
            // Runtime is compared exactly, with no tolerance; several cases expect 0.
            if (expectedResult.Runtime != result.Runtime)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.Subtitles != result.Subtitles)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.VideoAspectRatio != result.VideoAspectRatio)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.VideoCodec != result.VideoCodec)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.VideoDefinition != result.VideoDefinition)
            {
                score--;
                isTestOk = false;
            }
            
            if (expectedResult.VideoFramerate != result.VideoFramerate)
            {
                score--;
                isTestOk = false;
            }

            // Any single mismatch marks the case as failed even though it still earns partial
            // points.
            ShowOutputOneShot("Test \"" + TestsName[index] + "\" has " + (isTestOk ? "succeeded" : "failed") + ". Score : " + score + "/11");

            _globalScore += score;
            _globalScoreMax += 11;
        }

        /// <summary>
        /// Adds one text line under the one-shot view and records it so BackToMenuView can remove
        /// it.
        /// </summary>
        private void ShowOutputOneShot(string message)
        {
            var go = Instantiate(OutputOneShotPrefab, OneShotView.transform);
            var txt = go.GetComponent<Text>();
            txt.text = message;
            
            _outputs.Add(go.transform);
        }

        private void Init()
        {
            StartCoroutine(GetSettings());
        }

        /// <summary>
        /// Fetches settings through the client coroutine and stores them in the business singleton,
        /// where RetrieveTechnicalInfo reads the language for its culture.
        /// </summary>
        private IEnumerator GetSettings()
        {
            SettingsResult settings = null;
            yield return StartCoroutine(RenvetecClient.GetSettings(result => settings = result));
   
            // A null response or any error code leaves the stored settings untouched and only
            // logs.
            if (settings == null || settings.ErrorCode != ErrorCode.NoError)
            {
                Debug.LogError("Failed to retrieve settings.");
                yield break;
            }

            RenvetecBusiness.Instance.Settings = settings.Settings;
        }

        private void BuildButtons()
        {
            // Each iteration captures its own testName, so every button's listener runs the case
            // named on that button.
            foreach (var testName in TestsName)
            {
                var go = Instantiate(ButtonPrefab, ButtonsContainer.transform);
                
                var button = go.GetComponent<Button>();
                button.onClick.AddListener(() => { DoTheTestNow(testName); });

                // Find needs a direct child named "Text"; if there is none it returns null and the
                // GetComponent call throws.
                var txt = go.transform.Find("Text").GetComponent<Text>();
                txt.text = testName;
            }
            
            // The template is hidden only after all clones exist, so the clones are created
            // active.
            ButtonPrefab.SetActive(false);
        }

        /// <summary>
        /// Shows the expected values and path for one case, then starts its analysis. testName must
        /// be in TestsName: IndexOf returns -1 otherwise and Paths[-1] throws. With duplicate names
        /// the first match is used.
        /// </summary>
        public void DoTheTestNow(string testName)
        {
            var index = TestsName.IndexOf(testName);
            
            PathText.text = Paths[index];
            var expectedResult = TechnicalsInfos[index];
            
            ExpectedResultText.text = "Expected Result for \"" + testName + "\"" +
                                      "\nAudioChannels : " + expectedResult.AudioChannels +
                                      "\nAudioCodec : " + expectedResult.AudioCodec +
                                      "\nAudioFormatProfile : " + expectedResult.AudioFormatProfile +
                                      "\nAudioLanguages : " + expectedResult.AudioLanguages +
                                      "\nContainer : " + expectedResult.Container +
                                      "\nRuntime : " + expectedResult.Runtime +
                                      "\nSubtitles : " + expectedResult.Subtitles +
                                      "\nVideoAspectRatio : " + expectedResult.VideoAspectRatio +
                                      "\nVideoCodec : " + expectedResult.VideoCodec +
                                      "\nVideoDefinition : " + expectedResult.VideoDefinition +
                                      "\nVideoFramerate : " + expectedResult.VideoFramerate;
            
            // Placeholder until RetrieveTechnicalInfo replaces it with the result or a failure
            // message.
            TrueResultText.text = "Retrieving data...";
            
            // No callback is passed, so the result is only displayed and never scored.
            StartCoroutine(RetrieveTechnicalInfo(index));
            
        }

        /// <summary>
        /// Resolves the case's path, runs the analysis on a worker thread, then reports the result
        /// through onResult and TrueResultText. Both the single-test and the one-shot flows use it.
        /// </summary>
        private IEnumerator RetrieveTechnicalInfo(int index, Action<TechnicalInfo> onResult = null)
        {
            TechnicalInfo technical = null;

            var pathHelper = PathHelperFactory.Create();
            // Without a path helper the coroutine ends before onResult is called, so a one-shot
            // caller keeps its null result and scores 0.
            if (pathHelper == null)
            {
                TrueResultText.text = "Failed to retrieve data";
                yield break;
            }

            // Created here, before the worker starts, and used only inside the worker closure.
            var mediaInfo = FactoryMediaInfoHelper.Create();
            var tmpPath = Paths[index];
            using (var res = new MountResult())
            {
                // Waits for the helper to resolve the path, copying its outcome into res.
                yield return StartCoroutine(pathHelper.GetContextualMediaPathCoroutine(tmpPath, false, cmp => res.CopyFrom(cmp)));

                var contextualMediaPath = res.MountedPath;
                // The closure assigns technical from the worker thread; it is read only after
                // WaitThreadOver has completed below.
                var threadedMethod = new ThreadedMethod(() =>
                {
                    // An empty resolved path leaves technical null, which ends in the failure
                    // message.
                    if (string.IsNullOrEmpty(contextualMediaPath)) return;

                    // The culture comes from the stored settings language, so the settings must
                    // have arrived from GetSettings before a case runs.
                    var cultureInfo = new System.Globalization.CultureInfo(RenvetecBusiness.Instance.Settings.Language);

                    // FileInfo.Length gives the file size in bytes, which is passed to the
                    // analysis along with the path.
                    var fileInfo = new System.IO.FileInfo(contextualMediaPath);

                    technical = AnalyseHelper.GetInfo(contextualMediaPath, fileInfo.Length, cultureInfo, mediaInfo);
                }, null);
                
                // Waiting inside the using block keeps res undisposed until the worker has
                // finished.
                yield return StartCoroutine(threadedMethod.WaitThreadOver());
            }

            // The callback runs before the null check, so callers receive null results too.
            onResult?.Invoke(technical);
            
            if (technical == null)
            {
                TrueResultText.text = "Failed to retrieve data";
                yield break;
            }
            
            // Shows the same fields as the expected text, plus VideoColorDepth, which
            // CompareResult does not check.
            TrueResultText.text = "Result for \"" + TestsName[index] + "\"" +
                                      "\nAudioChannels : " + technical.AudioChannels +
                                      "\nAudioCodec : " + technical.AudioCodec +
                                      "\nAudioFormatProfile : " + technical.AudioFormatProfile +
                                      "\nAudioLanguages : " + technical.AudioLanguages +
                                      "\nContainer : " + technical.Container +
                                      "\nRuntime : " + technical.Runtime +
                                      "\nSubtitles : " + technical.Subtitles +
                                      "\nVideoAspectRatio : " + technical.VideoAspectRatio +
                                      "\nVideoCodec : " + technical.VideoCodec +
                                      "\nVideoDefinition : " + technical.VideoDefinition +
                                      "\nVideoFramerate : " + technical.VideoFramerate +
                                      "\nVideoColorDepth : " + technical.VideoColorDepth;
        }
        
        /// <summary>
        /// Each Test method appends one case to the three parallel lists at the same index. This
        /// one leaves AudioChannels, AudioCodec and AudioFormatProfile unset, so the analysis must
        /// return their default values to keep those points.
        /// </summary>
        public void Testx264_1080p()
        {
            var technicals = new TechnicalInfo
            {
                AudioLanguages = "",
                Container = "MP4",
                Runtime = 13,
                Subtitles = "",
                VideoAspectRatio = "2.40:1",  
                VideoCodec = "AVC",
                VideoDefinition = "1080p",
                VideoFramerate = "24.000"
            };

            // A UNC path on a network share; the path helper resolves it when the case runs.
            var path = "\\\\media-nas.example\\Films\\Samples\\VideoCodecs\\1080p\\x264\\Tears_400_x264.mp4";
            TestsName.Add("Testx264_1080p");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }
        
        public void Testx264_4K()
        {
            var technicals = new TechnicalInfo
            {
                AudioLanguages = "",
                Container = "MP4",
                Runtime = 10,
                Subtitles = "",
                VideoAspectRatio = "1.78:1",  
                VideoCodec = "AVC",
                VideoDefinition = "uhd",
                VideoFramerate = "24.000"
            };
                
            var path = "\\\\media-nas.example\\Films\\Samples\\VideoCodecs\\4K\\x264\\BigBuckBunny_2000h264.mp4";
            TestsName.Add("Testx264_4K");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Testx265_1080p()
        {
            var technicals = new TechnicalInfo
            {
                AudioLanguages = "",
                Container = "MP4",
                Runtime = 13,
                Subtitles = "",
                VideoAspectRatio = "2.40:1",  
                VideoCodec = "HEVC",
                VideoDefinition = "1080p",
                VideoFramerate = "24.000"
            };
            
            var path = "\\\\media-nas.example\\Films\\Samples\\VideoCodecs\\1080p\\x265\\Tears_400_x265.mp4";
            TestsName.Add("Testx265_1080p");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }
        
        public void Testx265_1080p_500kbps()
        {
            var technicals = new TechnicalInfo
            {
                AudioLanguages = "",
                Container = "MP4",
                Runtime = 10,
                Subtitles = "",
                VideoAspectRatio = "1.78:1",  
                VideoCodec = "HEVC",
                VideoDefinition = "1080p",
                VideoFramerate = "25.000"
            };
            
            var path = "\\\\media-nas.example\\Films\\Samples\\VideoCodecs\\1080p\\x265\\Tractor_500kbps_x265.mp4";
            TestsName.Add("Testx265_1080p_500kbps");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Testx265_4K()
        {
            var technicals = new TechnicalInfo
            {
                AudioLanguages = "",
                Container = "MP4",
                Runtime = 10,
                Subtitles = "",
                VideoAspectRatio = "1.78:1",  
                VideoCodec = "HEVC",
                VideoDefinition = "uhd",
                VideoFramerate = "24.000"
            };
            
            var path = "\\\\media-nas.example\\Films\\Samples\\VideoCodecs\\4K\\x265\\BigBuckBunny_2000hevc.mp4";
            TestsName.Add("Testx265_4K");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Test_Mov_Container()
        {
            var technicals = new TechnicalInfo
            {
                AudioLanguages = "EN",
                AudioChannels = "2.0",
                AudioCodec = "Qdesign 2",
                Container = "MOV",
                Runtime = 5,
                Subtitles = "",
                VideoAspectRatio = "0.79:1",  
                VideoCodec = "Sorenson 1",
                VideoDefinition = "sd",
                VideoFramerate = "12.000",
            };
            
            var path = "\\\\media-nas.example\\Films\\Samples\\VideoContainers\\MOV\\sample.mov";
            TestsName.Add("Test_Mov_Container");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }
        
        public void Test_MPEG_2()
        {
            var technicals = new TechnicalInfo()
            {
                AudioLanguages = "",
                Container = "M2V",
                Runtime = 5,
                Subtitles = "",
                VideoAspectRatio = "0.80:1",  
                VideoCodec = "MPEG-2",
                VideoDefinition = "sd",
                VideoFramerate = "30.000"
            };

            var path = "\\\\media-nas.example\\Films\\Samples\\VideoCodecs\\sd\\sample_mpeg2.m2v";
            TestsName.Add("Test_MPEG_2");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        /// <summary>
        /// Expects an empty VideoFramerate and a Runtime of 0, so the analysis must report exactly
        /// these values.
        /// </summary>
        public void Test_VC_1_HDDVD()
        {
            var technicals = new TechnicalInfo
            {
                AudioChannels = "2.0",
                AudioCodec = "Dolby Digital",
                AudioLanguages = "EN, EN",
                Container = "MKV",
                Runtime = 0,
                Subtitles = "",
                VideoAspectRatio = "1.78:1",  
                VideoCodec = "VC-1",
                VideoDefinition = "1080p",
                VideoFramerate = "",
            };

            var path = "\\\\media-nas.example\\Films\\Samples\\VideoCodecs\\1080p\\vc-1\\hddvd_demo_1080p.mkv";
            TestsName.Add("Test_VC_1_HDDVD");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }
        
        /// <summary>
        /// Expects lowercase "fr, en" for languages and subtitles, while Test_VOB expects "FR, EN";
        /// because the comparison is exact, letter case matters.
        /// </summary>
        public void Test_DVD_ISO()
        {
            var technicals = new TechnicalInfo
            {
                AudioChannels = "5.1",
                AudioCodec = "Dolby Digital",
                AudioLanguages = "fr, en",
                Container = "DVD",
                Runtime = 0,
                Subtitles = "fr, en",
                VideoAspectRatio = "2.35:1",  
                VideoCodec = "MPEG-2",
                VideoDefinition = "sd",
                VideoFramerate = "50.00",
            };

            var path = "\\\\media-nas.example\\Films\\Example files\\iso\\avatar.iso";
            TestsName.Add("Test_DVD_ISO");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        /// <summary>
        /// The subtitle list must match exactly, including the order of codes and the ", "
        /// separator.
        /// </summary>
        public void Test_M2TS()
        {
            var technicals = new TechnicalInfo
            {
                AudioChannels = "5.1",
                AudioCodec = "Dolby Digital",
                AudioLanguages = "EN",
                Container = "Blu-ray",
                Runtime = 888,
                Subtitles = "DE, EN, ES, FR, IT, NL, PL, PT, RU, VI",
                VideoAspectRatio = "1.78:1",  
                VideoCodec = "AVC",
                VideoDefinition = "1080p",
                VideoFramerate = "24.000",
            };

            var path = "\\\\media-nas.example\\Films\\Example files\\m2ts\\Sintel.m2ts";
            TestsName.Add("Test_M2TS");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Test_Dolby_AC3_5p1()
        {
            var technicals = new TechnicalInfo
            {
                AudioChannels = "5.1",
                AudioCodec = "Dolby Digital",
                AudioLanguages = "",
                Container = "MP4",
                Runtime = 63,
                Subtitles = "",
                VideoAspectRatio = "1.78:1",  
                VideoCodec = "AVC",
                VideoDefinition = "1080p",
                VideoFramerate = "24.000",
            };

            var path = "\\\\media-nas.example\\Films\\Samples\\AudioCodecs\\Dolby AC3 5.1\\Amaze-Dolby-thedigitaltheater.mp4";
            TestsName.Add("Test_Dolby_AC3_5p1");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Test_1080p_Dolby_AC3_5p1()
        {
            var technicals = new TechnicalInfo
            {
                AudioChannels = "5.1",
                AudioCodec = "Dolby Digital",
                AudioLanguages = "EN",
                Container = "MKV",
                Runtime = 106,
                Subtitles = "",
                VideoAspectRatio = "1.78:1",  
                VideoCodec = "AVC",
                VideoDefinition = "1080p",
                VideoFramerate = "24.000",
            };

            var path = "\\\\media-nas.example\\Films\\Samples\\AudioCodecs\\Dolby AC3 5.1\\DOLBY_CINEMA_ELEMENT_1080_AC3_51-thedigitaltheater.mkv";
            TestsName.Add("Test_1080p_Dolby_AC3_5p1");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Test_Dolby_TrueHD_7p1()
        {
            var technicals = new TechnicalInfo
                {
                    AudioChannels = "7.1",
                    AudioCodec = "TrueHD",
                    AudioLanguages = "EN",
                    Container = "MKV",
                    Runtime = 11,
                    Subtitles = "",
                    VideoAspectRatio = "1.78:1",  
                    VideoCodec = "AVC",
                    VideoDefinition = "1080p",
                    VideoFramerate = "23.976",
                };

            var path = "\\\\media-nas.example\\Films\\Samples\\AudioCodecs\\Dolby TrueHD 7.1\\Dolby_Bit_Harvest_Lossless.mkv";
            TestsName.Add("Test_Dolby_TrueHD_7p1");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Test_Dolby_ATMOS()
        {
            var technicals = new TechnicalInfo
                {
                    AudioChannels = "Object Based / 8",
                    AudioCodec = "Atmos / TrueHD",
                    AudioLanguages = "",
                    Container = "MKV",
                    Runtime = 26,
                    Subtitles = "",
                    VideoAspectRatio = "1.78:1",  
                    VideoCodec = "AVC",
                    VideoDefinition = "1080p",
                    VideoFramerate = "24.000",
                };

            var path = "\\\\media-nas.example\\Films\\Samples\\AudioCodecs\\Dolby ATMOS\\Dolby_Unfold_Lossless_ATMOS.mkv";
            TestsName.Add("Test_Dolby_ATMOS");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        /// <summary>
        /// This case and Test_DTS_X are the only registered cases that set AudioFormatProfile;
        /// every other case expects its default.
        /// </summary>
        public void Test_DTS_HD_HRA()
        {
            var technicals = new TechnicalInfo
                {
                    AudioChannels = "5.1",
                    AudioCodec = "DTS",
                    AudioFormatProfile = "HRA / Core",
                    AudioLanguages = "EN",
                    Container = "MKV",
                    Runtime = 44,
                    Subtitles = "",
                    VideoAspectRatio = "1.78:1",  
                    VideoCodec = "VC-1",
                    VideoDefinition = "1080p",
                    VideoFramerate = "23.976",
                };

            var path = "\\\\media-nas.example\\Films\\Samples\\AudioCodecs\\DTS\\DTS-HD\\DTS-HRA5.1_VC1-23.976.mkv";
            TestsName.Add("Test_DTS_HD_HRA");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Test_DTS_X()
        {
            var technicals = new TechnicalInfo
            {
                AudioChannels = "Object Based / 8 / 6",
                AudioCodec = "DTS",
                AudioFormatProfile = "X / MA / Core",
                AudioLanguages = "",
                Container = "MKV",
                Runtime = 86,
                Subtitles = "",
                VideoAspectRatio = "1.78:1",  
                VideoCodec = "AVC",
                VideoDefinition = "1080p",
                VideoFramerate = "23.976",
            };

            var path = "\\\\media-nas.example\\Films\\Samples\\AudioCodecs\\DTS\\DTS-X\\DTS-X Gravity.mkv";
            TestsName.Add("Test_DTS_X");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }
        
        public void Test_LPCM()
        {
            var technicals = new TechnicalInfo
                {
                    AudioChannels = "5.1",
                    AudioCodec = "PCM",
                    AudioLanguages = "EN",
                    Container = "MKV",
                    Runtime = 59,
                    Subtitles = "EN",
                    VideoAspectRatio = "1.78:1",  
                    VideoCodec = "AVC",
                    VideoDefinition = "1080p",
                    VideoFramerate = "23.976",
                };

            var path = "\\\\media-nas.example\\Films\\Samples\\AudioCodecs\\LPCM\\POCAWE_Sample.mkv";
            TestsName.Add("Test_LPCM");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }
        
        public void Test_FLAC()
        {
            var technicals = new TechnicalInfo
                {
                    AudioChannels = "2.0",
                    AudioCodec = "FLAC",
                    AudioLanguages = "",
                    Container = "FLAC",
                    Runtime = 0,
                    Subtitles = "",
                };

            var path = "\\\\media-nas.example\\Films\\Samples\\AudioCodecs\\FLAC\\Sample_BeeMoved_96kHz24bit.flac";
            TestsName.Add("Test_FLAC");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }

        public void Test_VOB()
        {
            var technicals = new TechnicalInfo
            {
                AudioChannels = "5.1",
                AudioCodec = "Dolby Digital",
                AudioLanguages = "FR, EN",
                Container = "DVD",
                Runtime = 0,
                Subtitles = "FR, EN",
                VideoAspectRatio = "2.35:1",  
                VideoCodec = "MPEG-2",
                VideoDefinition = "sd",
                VideoFramerate = "50.00",
            };

            var path = "\\\\media-nas.example\\Films\\Example files\\vob\\VTS_05_0.vob";
            TestsName.Add("Test_VOB");
            TechnicalsInfos.Add(technicals);
            Paths.Add(path);
        }
    }
}
