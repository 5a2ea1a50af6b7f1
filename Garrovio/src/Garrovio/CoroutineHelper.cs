/*
 * Runs callbacks from coroutines hosted on one registered component: at the end of the frame,
 * after a delay, or once a condition holds. Variants that take a root skip the callback if that
 * GameObject was destroyed while waiting, using Unity's overloaded null check. The helper is
 * registered only while enabled, and disabling it stops every coroutine it started.
 */
using System.Collections;
using Common.Extensions;
using Common.Utils;
using UnityEngine;
namespace Garrovio {
    public class CoroutineHelper : MonoBehaviour {
        void OnEnable() => Factory.Register<CoroutineHelper>(this);
        void OnDisable() => Factory.Clean<CoroutineHelper>();
        IEnumerator Process(ProcessDelegate process) { 
            yield return new WaitForEndOfFrame();
            process();
        }
        IEnumerator Process(ProcessDelegate process, GameObject root) { 
            yield return new WaitForEndOfFrame();
            if(!root) {
                Debug.LogWarningFormat("{0} CoroutineHelper::Process Coroutine is blocked due to null root.\n",ColorExtension.LogHeader(ColorNames.red,"[WARNING]"));
                yield break;
            }
            Assertion.AssertNotNull(root);
            process();
        }
        IEnumerator Process(float delay, ProcessDelegate process) {
            yield return new WaitForSeconds(delay);
            process();
        }
        /// <summary>
        /// Waits for the end of the current frame before the delay starts, so the callback runs
        /// slightly later than the delay alone.
        /// </summary>
        IEnumerator Process(float delay, ProcessDelegate process, GameObject root) { 
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(delay);
            if(!root) {
                Debug.LogWarningFormat("{0} CoroutineHelper::Process Coroutine is blocked due to null root.\n",ColorExtension.LogHeader(ColorNames.red,"[WARNING]"));
                yield break;
            }
            Assertion.AssertNotNull(root);
            process();
        }
        /// <summary>
        /// The condition is first checked on the next frame, then at most once per delay. If it
        /// never becomes true, the callback never runs.
        /// </summary>
        IEnumerator Process(float delay, ProcessCondition condition, ProcessDelegate process) {
            yield return null;
            while(!condition()) {
                yield return new WaitForSeconds(delay);
            }
            process();
        }
        /// <summary>
        /// Polls every frame, starting with the next one.
        /// </summary>
        IEnumerator Process(ProcessCondition condition, ProcessDelegate process) {
            yield return null;
            while(!condition()) {
                yield return null;
            }
            process();
        }
        public void StartProcess(ProcessDelegate process) {
            StartCoroutine(Process(process));
        }
        public void StartProcess(ProcessDelegate process, GameObject root) {
            StartCoroutine(Process(process, root));
        }
        public void StartProcess(EnumeratorDelegate process) {
            StartCoroutine(process());
        }
        public void StartProcess(float delay, ProcessDelegate process) {
            StartCoroutine(Process(delay,process));
        }
        public void StartProcess(float delay, ProcessDelegate process, GameObject root) {
            StartCoroutine(Process(delay, process, root));
        }
        public void StartProcess(IEnumerator routine) {
            StartCoroutine(routine);
        }
        public void StartProcess(float delay, ProcessCondition condition, ProcessDelegate process) {
            StartCoroutine(Process(delay,condition,process));
        }
        public void Wait(ProcessCondition condition, ProcessDelegate process) {
            StartCoroutine(Process(condition,process));
        }
        /// <summary>
        /// Stops a routine only when given the same enumerator instance that was passed to
        /// StartProcess(IEnumerator).
        /// </summary>
        public void StopProcess(IEnumerator routine) {
            StopCoroutine(routine);
        }
    }
}
