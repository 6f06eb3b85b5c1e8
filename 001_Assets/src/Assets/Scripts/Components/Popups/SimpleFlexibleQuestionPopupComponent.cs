/*
 * Builds one Button with a Text child per answer under Answers at run time, hands the chosen one
 * to the ViewComponent as its selection and focus, and routes the view's cancel to Cancel.
 * _isClosed is the flag shared by Select, Cancel, DestroyThis and OnDestroy, and WaitForClose
 * polls it each frame so a coroutine can wait on the question. Init can be called again on the
 * same object: it reopens the question and rebuilds its answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Models.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// A question with any number of answers. Picking an answer runs its action and closes the
    /// question (destroying it when the answer says so); a cancel runs the cancel action, or
    /// closes the question when there is none.
    /// </summary>
    [RequireComponent(typeof(ViewComponent))]
    public class SimpleFlexibleQuestionPopupComponent : MonoBehaviour
    {
        public Text Title;
        public Text Body;
        public GameObject Answers;

        /// <summary>
        /// Buttons made by the last Init, kept so the next Init can destroy them before it builds
        /// new ones.
        /// </summary>
        private readonly List<GameObject> _answerObjects = new List<GameObject>();
        private Action _onCancel;
        private bool _isClosed;

        private void Awake()
        {
            var view = GetComponent<ViewComponent>();
            // The view must not destroy the object by itself, because Cancel decides and an
            // onCancel action can keep the question open.
            view.DestroyOnCancel = false;
            view.OnCancel.AddListener(Cancel);
        }

        /// <summary>
        /// Title, body and answers are translation keys or plain texts.
        /// </summary>
        public void Init(SimpleFlexibleAnswerModel[] answers, string title, string body, Action onCancel = null)
        {
            _onCancel = onCancel;
            _isClosed = false;
            gameObject.SetActive(true);

            Title.text = LocalizationComponent.TranslateText(title);
            Body.text = LocalizationComponent.TranslateText(body);

            foreach (var old in _answerObjects)
            {
                Destroy(old);
            }
            _answerObjects.Clear();

            GameObject selected = null;
            // A null answers array builds no buttons and leaves the selection null.
            foreach (var answer in answers ?? new SimpleFlexibleAnswerModel[0])
            {
                // A per-iteration copy, so each click handler keeps its own answer whatever the
                // foreach capture rules are.
                var model = answer;
                var item = new GameObject("Answer");
                item.transform.SetParent(Answers.transform, false);
                var button = item.AddComponent<Button>();

                var label = new GameObject("Text");
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = LocalizationComponent.TranslateText(model.AnswerValue);

                button.onClick.AddListener(() => Select(model));
                _answerObjects.Add(item);

                // The first answer is chosen unless a later one is DefaultSelected, and the last
                // DefaultSelected wins: for A, B (default), C (default) the focus goes to C.
                if (selected == null || model.DefaultSelected)
                {
                    selected = item;
                }
            }

            var view = GetComponent<ViewComponent>();
            view.SelectedElement = selected;
            view.FocusIn();
        }

        public void DestroyThis()
        {
            _isClosed = true;
            GetComponent<ViewComponent>().FocusOut();
            Destroy(gameObject);
        }

        /// <summary>
        /// Ends once an answer is picked or the question is cancelled or destroyed.
        /// </summary>
        public IEnumerator WaitForClose()
        {
            while (!_isClosed)
            {
                yield return null;
            }
        }

        private void Select(SimpleFlexibleAnswerModel answer)
        {
            // Stops a second click, or a click after the question was closed, from running a
            // second action.
            if (_isClosed)
            {
                return;
            }

            // Set before the action runs, so a waiter resumes even if OnSelected opens another
            // question.
            _isClosed = true;
            GetComponent<ViewComponent>().FocusOut();

            if (answer.DestroyOnSelect)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }

            if (answer.OnSelected != null)
            {
                answer.OnSelected();
            }
        }

        private void Cancel()
        {
            if (_isClosed)
            {
                return;
            }

            // With an onCancel action the question stays open and _isClosed stays false, so that
            // action must close it itself, for example through DestroyThis.
            if (_onCancel != null)
            {
                _onCancel();
                return;
            }

            DestroyThis();
        }

        private void OnDestroy()
        {
            // Makes WaitForClose end also when other code destroys the object.
            _isClosed = true;
        }
    }
}
