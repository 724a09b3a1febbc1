/*
 * A debug screen for trying face animations on an actor object. Start wires the two ID input
 * fields, the position toggles and the create button. Each click of the create button runs
 * CreateActor and then refills the face-type list from the FaceType enum. Clicking an entry in
 * that list casts the entry's payload back to a FaceType and applies it to _actorObject. The
 * clicked entry's text and the enum name are then written to the message label.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Linq;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using BrateVo.Drama.Views.Unity;
using Object = UnityEngine.Object;

namespace BrateVo.DotRike.Development
{
    public class DebugDramaActor : MonoBehaviour
    {
        /// <summary>
        /// This path is not read anywhere in this class.
        /// </summary>
        static string ResourcePath = "Assets/SwitchingAssets/DotRike/ResourcesOfAssetBundleSource/Drama/Actor";
        [SerializeField] Transform[] _actorContainers;
        [SerializeField] GameObject _actorObject;
        [SerializeField] InputField _actorIdInputField;
        [SerializeField] InputField _portraitIdInputField;
        [SerializeField] CommonToggle[] _positionToggles;
        [SerializeField] CommonButton _createButton;
        [SerializeField] ListView _faceTypeListView;
        [SerializeField] Text _messageText;
        [SerializeField] Text _nameText;
        /// <summary>
        /// This is the container picked by the position toggles. Each toggle maps by index to
        /// _actorContainers, so the two arrays are expected to line up.
        /// </summary>
        Transform _actorContainer;
        int _actorId = 1;
        int _portraitId = 1;

        void Start()
        {
            _actorIdInputField.placeholder.GetComponent<Text>().text = _actorId.ToZeroPadding(5);
            _portraitIdInputField.placeholder.GetComponent<Text>().text = _actorId.ToZeroPadding(3);
            _nameText.text = _actorId.ToZeroPadding(5);

            _actorIdInputField.OnEndEditAsObservable()
                              .Subscribe(x =>
                                         {
                                             // TryParse writes 0 into _actorId when parsing fails.
                                             // Only a successful parse rewrites the field text and
                                             // the name label in padded form.
                                             var isSuccess = int.TryParse(x, out _actorId);
                                             if (isSuccess)
                                             {
                                                 _actorIdInputField.text = _actorId.ToZeroPadding(5);
                                                 _nameText.text = _actorId.ToZeroPadding(5);
                                             }
                                         });
            _portraitIdInputField.OnEndEditAsObservable()
                                 .Subscribe(x =>
                                            {
                                                var isSuccess = int.TryParse(x, out _portraitId);
                                                if (isSuccess) _portraitIdInputField.text = _portraitId.ToZeroPadding(3);
                                            });

            for (int i = 0; i < _positionToggles.Count(); i++)
            {
                // The index is copied because the for-loop variable is shared by all iterations.
                // Without the copy, every closure would see the final value of i.
                var index = i;
                _positionToggles[i]
                    .IsOnChanged
                    .Subscribe(isOn =>
                               {
                                   if (isOn) _actorContainer = _actorContainers[index];
                               });
            }
            // This is set after the subscriptions exist, so the change can select container 0 as
            // the starting position. It assumes at least one toggle.
            _positionToggles[0].IsOn = true;

            _createButton.Click
                         .Subscribe(_ =>
                                    {
                                        CreateActor();

                                        // FaceType の ToggleGroup を作り直す
                                        SetFaceTypeList();
                                    });
        }

        void CreateActor()
        {
        }

        void SetFaceTypeList()
        {
            // Builds one entry per enum value. Id is the numeric value, Text is its two-digit form
            // and Obj is the enum value itself, which ItemClicked casts back below.
            var models =
                Enum
                    .GetValues(typeof(DramaActorExtensions.FaceType))
                    .Cast<DramaActorExtensions.FaceType>()
                    .Select(x => new DebugContentModel((int) x, ((int) x).ToZeroPadding(2), x))
                    .ToList();

            // This is subscribed before DataContext is assigned. That way, filling the list turns
            // on the Toggle of its first item, if there is one.
            _faceTypeListView
                .DataContextChanged
                .Subscribe(_ =>
                           {
                               var item = _faceTypeListView.Items.FirstOrDefault();
                               if (item != null) item.GetComponent<Toggle>().isOn = true;
                           });
            _faceTypeListView.DataContext = models;
            _faceTypeListView.ItemClicked.Subscribe(m =>
                                                    {
                                                        var faceType = (DramaActorExtensions.FaceType) m.Obj;
                                                        SetFaceType(faceType);

                                                        _messageText.text = $"{m.Text} ({faceType.ToString()})";
                                                    });
        }

        /// <summary>
        /// The Animator path takes priority: it fires a trigger named by the padded numeric face
        /// value. Only when there is no Animator does it fall back to SpriteElementStateGroup. If
        /// neither component is present, or no actor object is assigned, it does nothing.
        /// </summary>
        void SetFaceType(DramaActorExtensions.FaceType faceType)
        {
            if (_actorObject == null) return;
            var animator = _actorObject.GetComponent<Animator>();
            var stateGroup = _actorObject.GetComponent<SpriteElementStateGroup>();

            if (animator != null)
            {
                animator.SetTrigger(((int) faceType).ToZeroPadding(2));
            }
            else if (stateGroup != null)
            {
                stateGroup.SetFaceType(faceType);
            }
        }
    }
}
