/*
 * Drives a Unity panel for alliance operations. Awake wires the buttons and the name field to
 * handlers. Each handler builds a command object and hands it to the game object given through
 * Setup, which runs the command and calls back. Three fields hold all state: the current alliance,
 * the current member, and a fetched list of alliances. Handlers change these fields and call
 * UpdateUI, which rewrites the labels, sets which buttons can be clicked, and rebuilds the member
 * and alliance rows by cloning hidden prototypes. gameInfo stays null until Setup runs, and every
 * handler that runs a command uses it.
 */
using System.Linq;
using pelvotro.alliances;
using pelvotro.pangolin.alliances;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.animal.alliances
{
    public class MoronicAllianceUI : MonoBehaviour
    {
        /// <summary>
        /// Any of these references may be left unassigned; Awake and UpdateUI test each one before
        /// use.
        /// </summary>
        [SerializeField] private Text currentAllianceId;
        [SerializeField] private InputField currentAllianceName;
        [SerializeField] private Text currentAllianceMemberName;
        [SerializeField] private Text currentAllianceMemberRole;
        [SerializeField] private Text currentAllianceMemberAllianceId;
        [SerializeField] private Button createAlliance;
        [SerializeField] private Button leaveAlliance;
        [SerializeField] private Button getMembers;
        [SerializeField] private Button getAllianceMembership;
        [SerializeField] private Button getAllianceFromMembership;
        [SerializeField] private Button getBunchOfAlliancesButton;
        /// <summary>
        /// Both prototypes are hidden in Awake and act only as templates. UpdateUI destroys every
        /// sibling under a prototype's parent, so that parent should hold nothing but generated
        /// rows.
        /// </summary>
        [SerializeField] private MoronicAllianceMemberUI allianceMemberPrototype;
        [SerializeField] private MoronicAllianceEntryUI allianceEntryPrototype;

        /// <summary>
        /// Null means "none known". UpdateUI derives button states from which of these two fields
        /// are null.
        /// </summary>
        private IAlliance currentAlliance = null;
        private IAllianceMember currentAllianceMember = null;
        private IAlliance[] bunchOfAlliances = null;

        private IMoronicAllianceUIGame gameInfo;
        
        /// <summary>
        /// Listeners are added once, here. Deactivating the prototypes keeps them from showing as
        /// rows; each clone is activated explicitly in UpdateUI.
        /// </summary>
        private void Awake()
        {
            if (createAlliance)
            {
                createAlliance.onClick.AddListener(HandleCreateAlliance);
            }
            if (leaveAlliance)
            {
                leaveAlliance.onClick.AddListener(HandleLeaveAlliance);
            }
            if (getMembers)
            {
                getMembers.onClick.AddListener(HandleGetMembers);
            }
            if (getAllianceMembership)
            {
                getAllianceMembership.onClick.AddListener(HandleGetAllianceMembership);
            }
            if (currentAllianceName)
            {
                currentAllianceName.onEndEdit.AddListener(HandleAllianceNameUpdated);
            }
            if (getAllianceFromMembership)
            {
                getAllianceFromMembership.onClick.AddListener(HandleGetAllianceFromMembership);
            }

            if (allianceMemberPrototype)
            {
                allianceMemberPrototype.gameObject.SetActive(false);
            }

            if (allianceEntryPrototype)
            {
                allianceEntryPrototype.gameObject.SetActive(false);
            }
            if (getBunchOfAlliancesButton)
            {
                getBunchOfAlliancesButton.onClick.AddListener(HandleGetBunchOfAlliances);
            }
        }

        /// <summary>
        /// The list is reset to an empty array before the command runs, so UpdateUI clears the old
        /// rows at once. The result callback may hand back null, which UpdateUI treats as no rows.
        /// </summary>
        private void HandleGetBunchOfAlliances()
        {
            bunchOfAlliances = new Alliance[0];
            GetABunchOfAlliancesCommand getABunchOfAlliancesCommand = new GetABunchOfAlliancesCommand(3, alliances =>
            {
                Debug.Log("GetABunchOfAlliancesCommand returned " + (alliances != null ? alliances.Length.ToString() : "null"));
                bunchOfAlliances = alliances;
                UpdateUI();
            }, null);
            UpdateUI();
            // The completion callback refreshes the panel again, after the result callback has had
            // its chance to replace the list.
            gameInfo.RunCommand(getABunchOfAlliancesCommand, UpdateUI);
        }

        /// <summary>
        /// Must be called before any button is pressed, since the handlers use gameInfo to run
        /// commands and read the player's name.
        /// </summary>
        public void Setup(IMoronicAllianceUIGame gameInfo)
        {
            this.gameInfo = gameInfo;
        }

        /// <summary>
        /// Refreshes whenever the panel becomes active, so it reflects state changed while it was
        /// hidden.
        /// </summary>
        private void OnEnable()
        {
            UpdateUI();
        }

        /// <summary>
        /// The command fills an empty Alliance from the member's AllianceId. UpdateUI only enables
        /// this button while a member exists and no alliance does, so currentAllianceMember is set
        /// here.
        /// </summary>
        private void HandleGetAllianceFromMembership()
        {
            currentAlliance = new Alliance();
            GetAllianceCommand getAllianceCommand = new GetAllianceCommand(currentAllianceMember.AllianceId,
                currentAlliance, null, null);
            UpdateUI();
            gameInfo.RunCommand(getAllianceCommand, UpdateUI);
            // The member is added as soon as RunCommand returns, without waiting for the
            // completion callback.
            currentAlliance.AddMember(currentAllianceMember);
        }

        /// <summary>
        /// Clears the alliance and starts from a blank member that the command fills in. The
        /// UpdateUI call in between shows empty member fields while the command runs.
        /// </summary>
        private void HandleGetAllianceMembership()
        {
            currentAlliance = null;
            currentAllianceMember = new AllianceMember();
            UpdateUI();
            GetAllianceMembershipCommand getAllianceMembership = new GetAllianceMembershipCommand(currentAllianceMember);
            gameInfo.RunCommand(getAllianceMembership, () => UpdateUI());
        }

        /// <summary>
        /// The guard checks for an alliance, while UpdateUI enables this button only when there is
        /// no member. The name comes from the input field, and the member is built from the
        /// player's name and Clide.
        /// </summary>
        private void HandleCreateAlliance()
        {
            if (currentAlliance == null)
            {
                currentAlliance = new Alliance();
                currentAlliance.Info.name = currentAllianceName.text;
                currentAllianceMember = new AllianceMember();
                currentAllianceMember.Name = gameInfo.GetMyPlayerName();
                currentAllianceMember.Clide = gameInfo.GetMyPlayerClide();
                UpdateUI();
                var createCommand = new CreateAllianceCommand(currentAlliance, currentAllianceMember, null, null, null);
                gameInfo.RunCommand(createCommand, UpdateUI);
			}
        }

        /// <summary>
        /// Does nothing without a current alliance, which matches the button only being enabled in
        /// that case.
        /// </summary>
        private void HandleGetMembers()
        {
            if (currentAlliance != null)
            {
                var getALliance = new GetAllianceMembersCommand(currentAlliance, null, null);
                gameInfo.RunCommand(getALliance, UpdateUI);
            }
        }

        /// <summary>
        /// Missing text values show "-", except the name field, which is emptied. Create is allowed
        /// only without a member; leave is allowed only with one; fetching members needs an
        /// alliance.
        /// </summary>
        private void UpdateUI()
        {
            if (currentAllianceName)
            {
                currentAllianceName.text = currentAlliance != null ? currentAlliance.Info.name : string.Empty;
            }
            if (currentAllianceId)
            {
                currentAllianceId.text = currentAlliance != null ? currentAlliance.Id : "-";
            }
            if (currentAllianceMemberRole)
            {
                currentAllianceMemberRole.text = currentAllianceMember != null
                    ? currentAllianceMember.Role.ToString()
                    : "-";
            }
            if (currentAllianceMemberName)
            {
                currentAllianceMemberName.text = currentAllianceMember != null ? currentAllianceMember.Name : "-";
            }
            if (currentAllianceMemberAllianceId)
            {
                currentAllianceMemberAllianceId.text = currentAllianceMember != null
                    ? currentAllianceMember.AllianceId
                    : "-";
            }
            if (createAlliance)
            {
                createAlliance.interactable = currentAllianceMember == null;
            }
            if (leaveAlliance)
            {
                leaveAlliance.interactable = currentAllianceMember != null;
            }
            if (getAllianceFromMembership)
            {
                getAllianceFromMembership.interactable = currentAllianceMember != null && currentAlliance == null;
            }
            if (getAllianceMembership)
            {
                getAllianceMembership.interactable = true;
            }
            if (getMembers)
            {
                getMembers.interactable = currentAlliance != null;
            }
            if (allianceMemberPrototype)
            {
                // Old rows are removed before rebuilding, so repeated calls do not pile up
                // duplicate rows.
                DestroyAllSiblings(allianceMemberPrototype);
                if (currentAlliance != null)
                {
                    foreach (var allianceMember in currentAlliance.GetMembers())
                    {
                        var uiMember = Instantiate(allianceMemberPrototype, allianceMemberPrototype.transform.parent);
                        uiMember.gameObject.SetActive(true);
                        uiMember.Setup(allianceMember, HandleKickMember);
                    }
                }
            }
            if (allianceEntryPrototype)
            {
                DestroyAllSiblings(allianceEntryPrototype);
                // A null list and an empty list both leave no alliance rows.
                if (bunchOfAlliances != null)
                {
                    foreach (var alliance in bunchOfAlliances)
                    {
                        var uiAlliance = Instantiate(allianceEntryPrototype, allianceEntryPrototype.transform.parent);
                        uiAlliance.gameObject.SetActive(true);
                        uiAlliance.Setup(alliance, HandleJoinAlliance);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates the parent's child Transforms and skips the given component's own transform.
        /// For example, a parent holding the prototype and three clones loses the three clones.
        /// </summary>
        private static void DestroyAllSiblings(Component component)
        {
            var parent = component.transform.parent;
            // ToArray takes a snapshot, so the children are collected before any of them is
            // destroyed.
            var children = parent.Cast<Transform>().Where(t => t != component.transform).ToArray();
            foreach (Transform child in children)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Ignored once a membership exists. Builds a member that points at the chosen alliance
        /// from the player's identity; currentAlliance is not set here.
        /// </summary>
        private void HandleJoinAlliance(IAlliance alliance)
        {
            if (currentAllianceMember == null)
            {
                currentAllianceMember = new AllianceMember();
                currentAllianceMember.AllianceId = alliance.Id;
                currentAllianceMember.Clide = gameInfo.GetMyPlayerClide();
                currentAllianceMember.Name = gameInfo.GetMyPlayerName();
                var joinCommand = new JoinAllianceRequestCommand(alliance, currentAllianceMember, null, null);
                gameInfo.RunCommand(joinCommand, UpdateUI);
            }
        }

        private void HandleKickMember(IAllianceMember obj)
        {
            if (currentAlliance != null)
            {
            }
        }
       
        /// <summary>
        /// currentAlliance is passed as it is, even if it is null. The local state is cleared only
        /// in the completion callback, so the panel keeps showing the membership until the command
        /// finishes.
        /// </summary>
        private void HandleLeaveAlliance()
        {

            if (currentAllianceMember != null)
            {
                var leaveCommand = new LeaveAllianceCommand(currentAlliance, currentAllianceMember, null, null);
                gameInfo.RunCommand(leaveCommand, () =>
                {
                    currentAlliance = null;
                    currentAllianceMember = null;
                    UpdateUI();

                });
            }
        }

        /// <summary>
        /// Changes the name only on the local alliance object; no command is run here.
        /// </summary>
        private void HandleAllianceNameUpdated(string newName)
        {
            if (currentAlliance != null)
            {
                currentAlliance.Info.name = newName;
            }
        }
    }
}
