/*
 * Saves level definitions to disk as XML, and saves raw JSON for patterns and other level data.
 * WriteLevelToFile builds the XML by hand, line by line. It writes a Level root carrying name,
 * type, enemy type and phase, then the environment and control lists, the enemy stats and
 * movement, an optional Goals block, an optional Parameters block assembled from per-skill foldout
 * flags, and finally the pool. The instance registers with Factory on enable so callers like
 * LevelManager.SaveLevels can fetch it. Every writer replaces any existing file at its target
 * path.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using UnityEngine;

using Common.Utils;
using Common.Extensions;

namespace Garrovio
{
    public class LevelWriter : MonoBehaviour
    {
        #region Initialization
        void OnEnable()
        {
            Factory.Register(this);
        }

        void OnDisable()
        {
            Factory.Clean<LevelWriter>();
        }
        #endregion Initialization

        /// <summary>
        /// Instance entry point that forwards to the static writer, so callers holding the
        /// Factory-registered instance can use it.
        /// </summary>
        public void WriteLevel(string path, LevelData levelData)
        {
            WriteLevelToFile(path, levelData);
        }

        public static void WriteLevelToFile(string path, LevelData levelData)
        {
            // The target directory must already exist, and LevelManager.SaveLevels creates it. The
            // level name is used in the file name as given, so a level named Rookie goes to
            // path/Rookie.xml.
            string fileName = string.Format("{0}/{1}.xml", path, levelData.Name);
            Debug.LogFormat("{0} Path:{1}\n",
                        ColorExtension.LogHeader(ColorNames.yellow, "LevelWriter::WriteLevelToFile"),
                        fileName);

            // StreamWriter given a path creates the file or truncates an existing one, and the
            // using block closes it even if a write throws.
            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
                // Free-text values go through SecurityElement.Escape, which turns quotes,
                // ampersands and angle brackets into XML entities; enum values are written by
                // name.
                sw.WriteLine("<Level Name = \"{0}\" Type = \"{1}\" EnemyType = \"{2}\" Phase = \"{3}\">",
                            System.Security.SecurityElement.Escape(levelData.Name),
                            levelData.Type.ToString(),
                            levelData.EnemyType.ToString(),
                            levelData.Phase.ToString()
                        );
                
                // One empty element per entry, so two environments produce two Environment lines;
                // both lists must be non-null.
                sw.WriteLine("\t<LevelData>");
                foreach(string environment in levelData.Environments)
                    sw.WriteLine("\t\t<Environment Name = \"{0}\" />", System.Security.SecurityElement.Escape(environment));
                
                foreach(string control in levelData.Controls)
                    sw.WriteLine("\t\t<Control Name = \"{0}\" />", System.Security.SecurityElement.Escape(control));
                
                sw.WriteLine("\t</LevelData>");

                // Attributes appear in the order Dribbling, Shooting, Defense, Dunking; movement
                // speed goes into a separate Movement element under the attribute name
                // enemyMovement.
                sw.WriteLine("\t<Enemy Dribbling = \"{0}\" Shooting = \"{1}\" Defense = \"{2}\" Dunking = \"{3}\" />",
                             
                             levelData.Enemy.Dribbling,
                             levelData.Enemy.Shooting,
                             levelData.Enemy.Defense,
                             levelData.Enemy.Dunking
                       );

                sw.WriteLine("\t<Movement enemyMovement = \"{0}\" />",
                            levelData.Enemy.movementSpeed
                            );

                // Goals are written only when FoldoutGoals is set, so a level without that flag
                // saves no goal or reward data.
                if(levelData.FoldoutGoals)
                {
                    sw.WriteLine("\t<Goals>");
                    sw.WriteLine("\t\t<PerformanceBarUnits Value = \"{0}\" />",
                        levelData.PerformanceBarUnits
                        );
                    sw.WriteLine("\t\t<BallCount Value = \"{0}\" />",
                        levelData.BallCount
                        );
                    sw.WriteLine("\t\t<Star1Requirement Value = \"{0}\" />",
                        levelData.Star1Requirement
                        );
                    sw.WriteLine("\t\t<Star2Requirement Value = \"{0}\" />",
                        levelData.Star2Requirement
                        );
                    sw.WriteLine("\t\t<Star3Requirement Value = \"{0}\" />",
                        levelData.Star3Requirement
                        );
                    sw.WriteLine("\t\t<Star1CashReward Value = \"{0}\" />",
                        levelData.Star1CashReward
                        );
                    sw.WriteLine("\t\t<Star2CashReward Value = \"{0}\" />",
                        levelData.Star2CashReward
                        );
                    sw.WriteLine("\t\t<Star3CashReward Value = \"{0}\" />",
                        levelData.Star3CashReward
                        );
                    // The XML names Pearl1..3Reward and RegularReward differ from the
                    // Star1..3PearlReward and RegularCashReward properties whose values they hold.
                    sw.WriteLine("\t\t<Pearl1Reward Value = \"{0}\" />",
                        levelData.Star1PearlReward
                        );
                    sw.WriteLine("\t\t<Pearl2Reward Value = \"{0}\" />",
                        levelData.Star2PearlReward
                        );
                    sw.WriteLine("\t\t<Pearl3Reward Value = \"{0}\" />",
                        levelData.Star3PearlReward
                        );
                    sw.WriteLine("\t\t<RegularReward Value = \"{0}\" />",
                        levelData.RegularCashReward
                        );

                    // Each stats reward list adds one element per entry with its type and value;
                    // an empty list adds nothing.
                    foreach (StatsReward reward in levelData.Star1StatsRewards)
                        sw.WriteLine("\t\t<Star1StatsReward Stats = \"{0}\" Value = \"{1}\" />", reward.Type, reward.Value);

                    foreach (StatsReward reward in levelData.Star2StatsRewards)
                        sw.WriteLine("\t\t<Star2StatsReward Stats = \"{0}\" Value = \"{1}\" />", reward.Type, reward.Value);

                    foreach (StatsReward reward in levelData.Star3StatsRewards)
                        sw.WriteLine("\t\t<Star3StatsReward Stats = \"{0}\" Value = \"{1}\" />", reward.Type, reward.Value);

                    sw.WriteLine("\t</Goals>");
                }

                // The Parameters wrapper appears only if at least one of the four skill flags is
                // set. Inside it, each flagged skill writes its own group in the fixed order
                // shooting, dribbling, dunking, blocking.
                if(levelData.FoldoutBlocking
                    || levelData.FoldoutDribbling
                    || levelData.FoldoutDunking
                    || levelData.FoldoutShooting
                    )
                {
                    sw.WriteLine("\t<Parameters>");

                    if(levelData.FoldoutShooting)
                    {
                        sw.WriteLine("\t\t<ShootingSwipeLengthAreaAllowance Value = \"{0}\" />",
                            levelData.ShootingSwipeLengthAreaAllowance
                            );
                        sw.WriteLine("\t\t<ShootingInitialSwipeLength Value = \"{0}\" />",
                            levelData.ShootingInitialSwipeLength
                            );
                        sw.WriteLine("\t\t<ShootingMeterDuration Value = \"{0}\" />",
                            levelData.ShootingMeterDuration
                            );
                        sw.WriteLine("\t\t<ShootingPatternVariation Value = \"{0}\" />",
                            levelData.ShootingPatternVariation
                            );
                    }
                    
                    if(levelData.FoldoutDribbling)
                    {
                        sw.WriteLine("\t\t<DribblingMovementSpeed Value = \"{0}\" />",
                            levelData.DribblingMovementSpeed
                            );
                        sw.WriteLine("\t\t<DribblingResponsiveness Value = \"{0}\" />",
                            levelData.DribblingResponsiveness
                            );
                        sw.WriteLine("\t\t<DribblingProjectileMinimumSpeed Value = \"{0}\" />",
                            levelData.DribblingProjectileMinimumSpeed
                            );
                        sw.WriteLine("\t\t<DribblingProjectileMaximunSpeed Value = \"{0}\" />",
                            levelData.DribblingProjectileMaximunSpeed
                            );

                        // A null list is replaced on the passed level with an empty one, so saving
                        // leaves levelData holding a non-null list and writes no elements for it.
                        levelData.DribblingDifficulties = 
                            levelData.DribblingDifficulties ?? new List<Probability>();
                        levelData.DribblingDifficulties.ForEach(
                            p =>
                                sw.WriteLine("\t\t<DribblingAttackSequenceDifficulty Value = \"{0}\" />",
                                            p.ToString())
                                );
                    }
                    
                    if(levelData.FoldoutDunking)
                    {
                        sw.WriteLine("\t\t<DunkingLikenessAllowance Value = \"{0}\" />",
                            levelData.DunkingLikenessAllowance
                            );

                        // Each time window records its difficulty and duration as attributes of
                        // one element.
                        levelData.DunkingTraceTimeWindows = 
                            levelData.DunkingTraceTimeWindows ?? new List<DifficultyAllowance>();
                        levelData.DunkingTraceTimeWindows.ForEach(
                            a => 
                                sw.WriteLine("\t\t<DunkingTraceTimeWindow Difficulty = \"{0}\" Value = \"{1}\" />",
                                            a.Difficulty,
                                            a.Duration)
                                );

                        levelData.DunkingDifficulties = 
                            levelData.DunkingDifficulties ?? new List<Probability>();
                        levelData.DunkingDifficulties.ForEach(
                            p =>
                                sw.WriteLine("\t\t<DunkingSequenceDifficulty Value = \"{0}\" />",
                                            p.ToString())
                                );
                    }
                    
                    // Blocking writes its difficulty list before the wait duration.
                    if(levelData.FoldoutBlocking)
                    {
                        levelData.BlockingDifficulties = 
                            levelData.BlockingDifficulties ?? new List<Probability>();
                        levelData.BlockingDifficulties.ForEach(
                            p =>
                                sw.WriteLine("\t\t<BlockingOpponentAIDifficulty Value = \"{0}\" />",
                                            p.ToString())
                                );
                        sw.WriteLine("\t\t<BlockingWaitDuration Value = \"{0}\" />",
                            levelData.BlockingWaitDuration.ToString()
                            );
                        
                    }
                    sw.WriteLine("\t</Parameters>");
                }
                
                // The pool section is always written, even when it is empty, so Pool.Items must be
                // non-null. Each item's name is escaped, while its type and difficulty are written
                // as enum names.
                sw.WriteLine("\t<Pool>");
                
                levelData.Pool.Items.ForEach(p =>
                    sw.WriteLine("\t\t<PoolItem PoolName = \"{0}\" PoolType = \"{1}\" PoolDifficulty = \"{2}\" />",
                                System.Security.SecurityElement.Escape(p.Name), p.Type.ToString(), p.Difficulty.ToString())
                    );
                
                sw.WriteLine("\t</Pool>");
                sw.WriteLine("</Level>");
            }
        }

        /// <summary>
        /// Writes the JSON string as given, plus a trailing newline, to path/name.json and replaces
        /// any existing file; nothing checks that the text is valid JSON.
        /// </summary>
        public void WriteDribblingPattern(
            string name, string path, string json)
        {
            string fileName = string.Format("{0}/{1}.json",
                path, name);
            Debug.LogFormat("{0} Path:{1}\n",
                         ColorExtension.LogHeader(ColorNames.yellow, "LevelWriter::WriteDribblingPattern"),
                         fileName);

            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.WriteLine(json);
            }
        }

        /// <summary>
        /// Same behaviour as WriteDribblingPattern; only the log header differs.
        /// </summary>
        public void WriteDunkingPattern(
            string name, string path, string json)
        {
            string fileName = string.Format("{0}/{1}.json",
                path, name);
            Debug.LogFormat("{0} Path:{1}\n",
                         ColorExtension.LogHeader(ColorNames.yellow, "LevelWriter::WriteDunkingPattern"),
                         fileName);

            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.WriteLine(json);
            }
        }

        /// <summary>
        /// Same behaviour as WriteDribblingPattern; only the log header differs.
        /// </summary>
        public void WriteBlockingPattern(
            string name, string path, string json)
        {
            string fileName = string.Format("{0}/{1}.json",
                path, name);
            Debug.LogFormat("{0} Path:{1}\n",
                         ColorExtension.LogHeader(ColorNames.yellow, "LevelWriter::WriteBlockingPattern"),
                         fileName);

            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.WriteLine(json);
            }
        }

        /// <summary>
        /// Same behaviour as the pattern writers, used for level data serialized as JSON.
        /// </summary>
        public void WriteLevelData(
            string name, string path, string json)
        {
            string fileName = string.Format("{0}/{1}.json",
                path, name);
            Debug.LogFormat("{0} Path:{1}\n",
                         ColorExtension.LogHeader(ColorNames.yellow, "LevelWriter::WriteLevelData"),
                         fileName);

            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.WriteLine(json);
            }
        }

        /// <summary>
        /// Static twin of WriteLevelData that can be called without a registered instance.
        /// </summary>
        public static void WriteGeneralLevelData(
            string name, string path, string json)
        {
            string fileName = string.Format("{0}/{1}.json",
                path, name);
            Debug.LogFormat("{0} Path:{1}\n",
                        ColorExtension.LogHeader(ColorNames.yellow, "LevelWriter::WriteGeneralLevelData"),
                        fileName);

            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.WriteLine(json);
            }
        }
    }

}
