// The game's input actions wrapper, in the form the Input System's code generator gives it: the actions asset from its JSON and a struct per map.
using System;
using UnityEngine.InputSystem;

public class DelusionInputAsset : IDisposable
{
    public InputActionAsset asset { get; }

    public DelusionInputAsset()
    {
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""DelusionInputAsset"",
    ""maps"": [
        {
            ""name"": ""Player"", ""id"": ""0f59ec91-08f6-41ef-8542-0ca474df67e2"",
            ""actions"": [
                {""name"": ""Move"", ""type"": ""Value"", ""id"": ""6f9786ca-f3c7-4dbb-a637-38d7f746eb8e"", ""expectedControlType"": ""Vector2"", ""initialStateCheck"": true},
                {""name"": ""Look"", ""type"": ""Value"", ""id"": ""3a49a203-724c-4695-8e90-198091a1768b"", ""expectedControlType"": ""Vector2"", ""initialStateCheck"": true},
                {""name"": ""Jump"", ""type"": ""Button"", ""id"": ""e9efaff9-4673-4190-9425-008171ce0ea7"", ""expectedControlType"": ""Button""},
                {""name"": ""Sprint"", ""type"": ""Button"", ""id"": ""ff7cba68-91e1-495e-a50c-39fc1e3c4b2b"", ""expectedControlType"": ""Button""},
                {""name"": ""Crouch"", ""type"": ""Button"", ""id"": ""eaa159db-0029-4aa9-8e2e-d909ce4b7f28"", ""expectedControlType"": ""Button""},
                {""name"": ""Inventory"", ""type"": ""Button"", ""id"": ""d8b9066d-df13-4431-8088-25d87f5783fc"", ""expectedControlType"": ""Button""},
                {""name"": ""Interact"", ""type"": ""Button"", ""id"": ""c6ac58c1-3e61-428c-9fe4-43593b211ed4"", ""expectedControlType"": ""Button""},
                {""name"": ""Attack"", ""type"": ""Button"", ""id"": ""723b2afd-8d64-4b54-992b-bd8ba91d139a"", ""expectedControlType"": ""Button"", ""interactions"": ""Tap,Hold,Press""},
                {""name"": ""Spell"", ""type"": ""Button"", ""id"": ""4c651a64-679a-4cac-9cbc-136ea23854f6"", ""expectedControlType"": ""Button""},
                {""name"": ""Block"", ""type"": ""Button"", ""id"": ""e694fef2-a210-4264-bed6-f5f949f5ad96"", ""expectedControlType"": ""Button""},
                {""name"": ""Menu"", ""type"": ""Button"", ""id"": ""0af6d26e-9f28-41a8-b822-b24124a90f95"", ""expectedControlType"": ""Button""},
                {""name"": ""Item"", ""type"": ""Button"", ""id"": ""6e2f5824-788d-42cc-89a0-8f3ed42b2271"", ""expectedControlType"": ""Button""},
                {""name"": ""SwitchWeapon"", ""type"": ""Button"", ""id"": ""dfe8cce7-0528-4fa4-a8d1-c28b544a2d3c"", ""expectedControlType"": ""Button"", ""interactions"": ""Tap,Hold""},
                {""name"": ""HolsterWeapon"", ""type"": ""Button"", ""id"": ""ec21a3ab-c62e-46bd-aec6-cf930be88270"", ""expectedControlType"": ""Button""},
                {""name"": ""SwitchSpell"", ""type"": ""Button"", ""id"": ""3f5db7d6-7628-4490-a495-f357793c811b"", ""expectedControlType"": ""Button""},
                {""name"": ""SwitchItem"", ""type"": ""Button"", ""id"": ""a44656de-ec3c-4749-9117-47bb09afe149"", ""expectedControlType"": ""Button""},
                {""name"": ""Map"", ""type"": ""Button"", ""id"": ""97bb8797-4db9-419d-8148-3d7b8c6f3763"", ""expectedControlType"": ""Button""},
                {""name"": ""KeyPressed"", ""type"": ""Button"", ""id"": ""02ebb8e0-7d36-42eb-b652-258ab16334ed"", ""expectedControlType"": ""Button""},
                {""name"": ""AnyGamepadButton"", ""type"": ""PassThrough"", ""id"": ""998733c2-90df-4129-8c4b-da56335b6e21"", ""expectedControlType"": ""Button""},
                {""name"": ""DebugPublic"", ""type"": ""Button"", ""id"": ""df34a039-9087-41cd-a13c-6d8895e2abdb"", ""expectedControlType"": ""Button""}
            ],
            ""bindings"": [
                {""name"": ""WASD"", ""id"": ""0e9aa34f-7ddf-4236-8857-0916e1e9562a"", ""path"": ""2DVector"", ""groups"": """", ""action"": ""Move"", ""isComposite"": true},
                {""name"": ""up"", ""id"": ""0ab33a73-709d-4e27-a59b-bde75dbbdab9"", ""path"": ""<Keyboard>/w"", ""groups"": ""Keyboard"", ""action"": ""Move"", ""isPartOfComposite"": true},
                {""name"": ""down"", ""id"": ""03b976cb-208b-4555-a017-801e1dcc8e4b"", ""path"": ""<Keyboard>/s"", ""groups"": ""Keyboard"", ""action"": ""Move"", ""isPartOfComposite"": true},
                {""name"": ""left"", ""id"": ""716ddfd3-cfde-411d-b2cf-c9a8998b5eca"", ""path"": ""<Keyboard>/a"", ""groups"": ""Keyboard"", ""action"": ""Move"", ""isPartOfComposite"": true},
                {""name"": ""right"", ""id"": ""48b4b6fb-1e45-4163-9d7e-a46626855357"", ""path"": ""<Keyboard>/d"", ""groups"": ""Keyboard"", ""action"": ""Move"", ""isPartOfComposite"": true},
                {""name"": """", ""id"": ""317e37f4-e6e8-4003-8abd-83b11c23d046"", ""path"": ""<Gamepad>/leftStick"", ""groups"": ""Controller"", ""action"": ""Move""},
                {""name"": """", ""id"": ""2be2ac46-b03c-4a67-b25f-d4fc8d7fc399"", ""path"": ""<Mouse>/delta"", ""groups"": ""Keyboard"", ""action"": ""Look""},
                {""name"": """", ""id"": ""694e1113-c086-4162-be78-1a52b6c1032b"", ""path"": ""<Gamepad>/rightStick"", ""groups"": ""Controller"", ""action"": ""Look""},
                {""name"": """", ""id"": ""b9e531de-b0ff-4640-b67b-06ff674f47df"", ""path"": ""<Keyboard>/space"", ""groups"": ""Keyboard"", ""action"": ""Jump""},
                {""name"": """", ""id"": ""f2f3ddd2-6a1c-435f-8422-73e443756656"", ""path"": ""<Gamepad>/buttonSouth"", ""groups"": ""Controller"", ""action"": ""Jump""},
                {""name"": """", ""id"": ""dd9d3297-c815-440e-992f-6efe1684aa74"", ""path"": ""<Keyboard>/leftShift"", ""groups"": ""Keyboard"", ""action"": ""Sprint""},
                {""name"": """", ""id"": ""a19bf2c6-db61-42f2-bd00-669557dccada"", ""path"": ""<Gamepad>/leftStickPress"", ""groups"": ""Controller"", ""action"": ""Sprint""},
                {""name"": """", ""id"": ""b02a568c-4409-41b4-87aa-6a09a20d92c0"", ""path"": ""<Keyboard>/c"", ""groups"": ""Keyboard"", ""action"": ""Crouch""},
                {""name"": """", ""id"": ""7d94fe06-ced8-49d2-8fca-0f83ac915692"", ""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Controller"", ""action"": ""Crouch""},
                {""name"": """", ""id"": ""ab3550fb-9291-4669-b1b6-f813d1e127d3"", ""path"": ""<Keyboard>/tab"", ""groups"": ""Keyboard"", ""action"": ""Inventory""},
                {""name"": """", ""id"": ""c4fbb1b2-eab9-42a4-a8fb-e7c70fc2920b"", ""path"": ""<Gamepad>/select"", ""groups"": ""Controller"", ""action"": ""Inventory""},
                {""name"": """", ""id"": ""1b9fce83-6160-4dfe-9f03-74ef6154cb86"", ""path"": ""<Keyboard>/e"", ""groups"": ""Keyboard"", ""action"": ""Interact""},
                {""name"": """", ""id"": ""ba44ff95-4fef-48d5-b863-8f683acf6d85"", ""path"": ""<Gamepad>/buttonWest"", ""groups"": ""Controller"", ""action"": ""Interact""},
                {""name"": """", ""id"": ""5177460b-98b0-4784-9f7a-c86ac05832c1"", ""path"": ""<Mouse>/leftButton"", ""groups"": ""Keyboard"", ""action"": ""Attack""},
                {""name"": """", ""id"": ""054e7f90-6a03-42c3-8a52-12740f3c1a36"", ""path"": ""<Gamepad>/rightTrigger"", ""groups"": ""Controller"", ""action"": ""Attack""},
                {""name"": """", ""id"": ""ef44e648-4192-4427-9c19-c61de5353005"", ""path"": ""<Keyboard>/q"", ""groups"": ""Keyboard"", ""action"": ""Spell""},
                {""name"": """", ""id"": ""779128e7-919a-430c-8e0f-a9fe7c1aa7c7"", ""path"": ""<Gamepad>/rightShoulder"", ""groups"": ""Controller"", ""action"": ""Spell""},
                {""name"": """", ""id"": ""a5060d23-6edd-4353-9014-0a7277872f5d"", ""path"": ""<Mouse>/rightButton"", ""groups"": ""Keyboard"", ""action"": ""Block""},
                {""name"": """", ""id"": ""9a408826-7ef8-461e-8add-e8bb715852d4"", ""path"": ""<Gamepad>/leftTrigger"", ""groups"": ""Controller"", ""action"": ""Block""},
                {""name"": """", ""id"": ""c8b4399e-5fa9-4ba5-92cc-67f0f00b9c0d"", ""path"": ""<Keyboard>/escape"", ""groups"": ""Keyboard"", ""action"": ""Menu""},
                {""name"": """", ""id"": ""25a8b54e-395e-423b-bf29-29d3c3ecd15b"", ""path"": ""<Gamepad>/start"", ""groups"": ""Controller"", ""action"": ""Menu""},
                {""name"": """", ""id"": ""5120db26-57bb-4c98-969c-5de51a37f26e"", ""path"": ""<Keyboard>/f"", ""groups"": ""Keyboard"", ""action"": ""Item""},
                {""name"": """", ""id"": ""78a4939e-5e21-4953-b594-746c4ea2cb43"", ""path"": ""<Gamepad>/buttonNorth"", ""groups"": ""Controller"", ""action"": ""Item""},
                {""name"": """", ""id"": ""dba07042-ee4b-4d7c-aecc-87d17289ba50"", ""path"": ""<Keyboard>/r"", ""groups"": ""Keyboard"", ""action"": ""SwitchWeapon""},
                {""name"": """", ""id"": ""a34bc3ef-3a0c-4b24-9907-63c2745ec187"", ""path"": ""<Gamepad>/dpad/right"", ""groups"": ""Controller"", ""action"": ""SwitchWeapon""},
                {""name"": """", ""id"": ""505c0a69-b724-4054-9864-1366fe8d6ecd"", ""path"": ""<Keyboard>/g"", ""groups"": ""Keyboard"", ""action"": ""HolsterWeapon""},
                {""name"": """", ""id"": ""41d01420-8379-4985-92db-121d74058b21"", ""path"": ""<Gamepad>/dpad/left"", ""groups"": ""Controller"", ""action"": ""HolsterWeapon""},
                {""name"": """", ""id"": ""a7149248-5e28-4b2e-a9cf-607cba1d1dd8"", ""path"": ""<Keyboard>/z"", ""groups"": ""Keyboard"", ""action"": ""SwitchSpell""},
                {""name"": """", ""id"": ""f69d2f64-70c9-4fe7-a4ab-78619ae8827f"", ""path"": ""<Gamepad>/dpad/up"", ""groups"": ""Controller"", ""action"": ""SwitchSpell""},
                {""name"": """", ""id"": ""183d806b-eb90-4b76-a2a5-362fd0bac89f"", ""path"": ""<Keyboard>/x"", ""groups"": ""Keyboard"", ""action"": ""SwitchItem""},
                {""name"": """", ""id"": ""29df81db-20b2-4803-92aa-740632268d87"", ""path"": ""<Gamepad>/dpad/down"", ""groups"": ""Controller"", ""action"": ""SwitchItem""},
                {""name"": """", ""id"": ""dbaec4a7-a1a6-4ba7-89ac-c0d55cb1f093"", ""path"": ""<Keyboard>/m"", ""groups"": ""Keyboard"", ""action"": ""Map""},
                {""name"": """", ""id"": ""151b773c-9855-44f1-96e2-518b96908a17"", ""path"": ""<Gamepad>/rightStickPress"", ""groups"": ""Controller"", ""action"": ""Map""},
                {""name"": """", ""id"": ""5f3947d3-92e1-40cd-a140-b8317c9e4660"", ""path"": ""<Keyboard>/anyKey"", ""groups"": ""Keyboard"", ""action"": ""KeyPressed""},
                {""name"": """", ""id"": ""4c2c6c91-7496-47c1-a64d-f189f3ca1af0"", ""path"": ""<Gamepad>/<Button>"", ""groups"": ""Controller"", ""action"": ""AnyGamepadButton""},
                {""name"": """", ""id"": ""1435b3a0-a432-4225-8f2a-9980bf4052cf"", ""path"": ""<Keyboard>/backquote"", ""groups"": ""Keyboard"", ""action"": ""DebugPublic""}
            ]
        },
        {
            ""name"": ""UI"", ""id"": ""9d3fa0de-692f-4827-98b5-92a206b92f86"",
            ""actions"": [
                {""name"": ""Cancel"", ""type"": ""Button"", ""id"": ""e2d28732-b937-40db-b8c9-f426b6057e0e"", ""expectedControlType"": ""Button""},
                {""name"": ""Confirm"", ""type"": ""Button"", ""id"": ""561f7100-b634-497a-b034-145746d9bb38"", ""expectedControlType"": ""Button""},
                {""name"": ""Inventory"", ""type"": ""Button"", ""id"": ""7ae6fcae-3b8f-4ae2-a3d2-d27077ab4ee4"", ""expectedControlType"": ""Button""},
                {""name"": ""Map"", ""type"": ""Button"", ""id"": ""be2819d1-714c-43f6-a2fa-fb109c8dea16"", ""expectedControlType"": ""Button""},
                {""name"": ""Menu"", ""type"": ""Button"", ""id"": ""df9fd545-d8f6-4312-97ab-c21be20d9170"", ""expectedControlType"": ""Button""},
                {""name"": ""PageLeft"", ""type"": ""Button"", ""id"": ""4ca9ba55-89ff-4bef-a4bd-04895ab5f045"", ""expectedControlType"": ""Button""},
                {""name"": ""PageRight"", ""type"": ""Button"", ""id"": ""d8f9d0a8-6b4b-4474-b168-f43f14a33011"", ""expectedControlType"": ""Button""},
                {""name"": ""PanelLeft"", ""type"": ""Button"", ""id"": ""92a30926-e219-44b9-9a61-7d9d8ce58908"", ""expectedControlType"": ""Button""},
                {""name"": ""PanelRight"", ""type"": ""Button"", ""id"": ""e94a1096-707d-4fa8-b54b-caeb91ec8786"", ""expectedControlType"": ""Button""},
                {""name"": ""Scroll"", ""type"": ""Value"", ""id"": ""ed8d7658-bdde-45ba-a4ff-e6ca146937d7"", ""expectedControlType"": ""Axis"", ""initialStateCheck"": true},
                {""name"": ""GamepadUIStick"", ""type"": ""Value"", ""id"": ""840ec764-6609-4a1e-b90d-1b749ab6d416"", ""expectedControlType"": ""Vector2"", ""initialStateCheck"": true},
                {""name"": ""KeyPressed"", ""type"": ""Button"", ""id"": ""5e105c81-125b-40d8-b528-30161af67690"", ""expectedControlType"": ""Button""},
                {""name"": ""AnyGamepadButton"", ""type"": ""PassThrough"", ""id"": ""15c0a4aa-c44d-415a-a75f-3be3e4f892d1"", ""expectedControlType"": ""Button""},
                {""name"": ""DebugPublic"", ""type"": ""Button"", ""id"": ""41670127-a1c7-4994-a307-daeba178d05e"", ""expectedControlType"": ""Button""}
            ],
            ""bindings"": [
                {""name"": """", ""id"": ""892fc0fe-800f-406e-9b04-fd290cf436d4"", ""path"": ""<Keyboard>/backspace"", ""groups"": ""Keyboard"", ""action"": ""Cancel""},
                {""name"": """", ""id"": ""096eefc6-4cd8-46b9-9f0d-7cbfbe222b7e"", ""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Controller"", ""action"": ""Cancel""},
                {""name"": """", ""id"": ""14cc45cf-ebd2-41dc-a3c2-c4193c3bc2e9"", ""path"": ""<Keyboard>/space"", ""groups"": ""Keyboard"", ""action"": ""Confirm""},
                {""name"": """", ""id"": ""a691c0a6-d356-45c4-8841-6b8cbe62f576"", ""path"": ""<Keyboard>/enter"", ""groups"": ""Keyboard"", ""action"": ""Confirm""},
                {""name"": """", ""id"": ""e2fac72c-08fe-4401-a3ab-274a60169621"", ""path"": ""<Gamepad>/buttonSouth"", ""groups"": ""Controller"", ""action"": ""Confirm""},
                {""name"": """", ""id"": ""a9db0588-82af-4fd9-bda8-39b3a68c707e"", ""path"": ""<Keyboard>/tab"", ""groups"": ""Keyboard"", ""action"": ""Inventory""},
                {""name"": """", ""id"": ""0eb043f7-0630-4570-a505-933ba78ea659"", ""path"": ""<Gamepad>/select"", ""groups"": ""Controller"", ""action"": ""Inventory""},
                {""name"": """", ""id"": ""83dae3c4-ff36-40d9-81e4-b325747431e9"", ""path"": ""<Keyboard>/m"", ""groups"": ""Keyboard"", ""action"": ""Map""},
                {""name"": """", ""id"": ""7b5ec7ae-cf01-49d2-85e0-e5a8ef56ab1c"", ""path"": ""<Gamepad>/rightStickPress"", ""groups"": ""Controller"", ""action"": ""Map""},
                {""name"": """", ""id"": ""7a6bdb1c-8324-49c0-90f2-2fda9d81ead2"", ""path"": ""<Keyboard>/escape"", ""groups"": ""Keyboard"", ""action"": ""Menu""},
                {""name"": """", ""id"": ""fcba2305-29c0-474c-9a57-156cb42520f0"", ""path"": ""<Gamepad>/start"", ""groups"": ""Controller"", ""action"": ""Menu""},
                {""name"": """", ""id"": ""b23b18cb-92bd-4792-9105-e83276046abc"", ""path"": ""<Keyboard>/q"", ""groups"": ""Keyboard"", ""action"": ""PageLeft""},
                {""name"": """", ""id"": ""9a05de97-0631-4cf7-a8b3-1a080c6a6b64"", ""path"": ""<Gamepad>/leftShoulder"", ""groups"": ""Controller"", ""action"": ""PageLeft""},
                {""name"": """", ""id"": ""435c5bbb-220f-4e8d-807e-b5149c20bb68"", ""path"": ""<Keyboard>/e"", ""groups"": ""Keyboard"", ""action"": ""PageRight""},
                {""name"": """", ""id"": ""b445c978-2559-440e-a045-abed3fa07c1a"", ""path"": ""<Gamepad>/rightShoulder"", ""groups"": ""Controller"", ""action"": ""PageRight""},
                {""name"": """", ""id"": ""1ac84558-8001-453d-ab7e-7a37de3dd54a"", ""path"": ""<Keyboard>/leftArrow"", ""groups"": ""Keyboard"", ""action"": ""PanelLeft""},
                {""name"": """", ""id"": ""a504c73e-706e-4791-8375-c7b29d08c391"", ""path"": ""<Gamepad>/leftTrigger"", ""groups"": ""Controller"", ""action"": ""PanelLeft""},
                {""name"": """", ""id"": ""66da4bb8-006d-4569-8804-0d8d3c20b131"", ""path"": ""<Keyboard>/rightArrow"", ""groups"": ""Keyboard"", ""action"": ""PanelRight""},
                {""name"": """", ""id"": ""39021bdf-0b0d-4d15-9be0-b89dea29ac31"", ""path"": ""<Gamepad>/rightTrigger"", ""groups"": ""Controller"", ""action"": ""PanelRight""},
                {""name"": """", ""id"": ""401064b6-7508-4b93-8963-05409b410292"", ""path"": ""<Mouse>/scroll/y"", ""groups"": ""Keyboard"", ""action"": ""Scroll""},
                {""name"": """", ""id"": ""f52d6681-a4d4-4f67-a6f8-cac87261819b"", ""path"": ""<Gamepad>/leftStick"", ""groups"": ""Controller"", ""action"": ""GamepadUIStick""},
                {""name"": """", ""id"": ""2ae6f368-37bf-4656-8e28-7cbde2c2deba"", ""path"": ""<Keyboard>/anyKey"", ""groups"": ""Keyboard"", ""action"": ""KeyPressed""},
                {""name"": """", ""id"": ""6c0676de-05a8-4bab-b22f-c3952d500bcd"", ""path"": ""<Gamepad>/<Button>"", ""groups"": ""Controller"", ""action"": ""AnyGamepadButton""},
                {""name"": """", ""id"": ""652bdd29-a09b-4707-ad6f-2e5b4d6cfa5d"", ""path"": ""<Keyboard>/backquote"", ""groups"": ""Keyboard"", ""action"": ""DebugPublic""}
            ]
        },
        {
            ""name"": ""Airship"", ""id"": ""5fac226e-a684-49cf-bba8-f5c47f058734"",
            ""actions"": [
                {""name"": ""Ship_Move"", ""type"": ""Value"", ""id"": ""2a8cab57-94c6-4909-b6e4-5cbae5c1c192"", ""expectedControlType"": ""Vector2"", ""initialStateCheck"": true},
                {""name"": ""Ship_Look"", ""type"": ""Value"", ""id"": ""48239d07-c2dd-4678-9ec3-4753a52b16b7"", ""expectedControlType"": ""Vector2"", ""initialStateCheck"": true},
                {""name"": ""Ship_Boost"", ""type"": ""Button"", ""id"": ""a6a2ffe8-22ac-493d-a659-91038c31f935"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_Exit"", ""type"": ""Button"", ""id"": ""ddb6b265-f13d-4fc8-84fb-47a439c2e1ef"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_Ascend"", ""type"": ""Button"", ""id"": ""ca5d112f-11d2-4c7e-bf85-8c7fa48d1d34"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_Descend"", ""type"": ""Button"", ""id"": ""38298cc6-7b12-4e3d-ab0f-1e0a61c6c7a5"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_TiltUp"", ""type"": ""Button"", ""id"": ""b264127d-ecca-4c6d-ac59-4d06395dc3a0"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_TiltDown"", ""type"": ""Button"", ""id"": ""49ae24d3-330f-4991-9a9f-a2ed79d25154"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_Interact"", ""type"": ""Button"", ""id"": ""b2d5a30f-0545-4f7d-b127-7e2c74543eb7"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_Reverse"", ""type"": ""Button"", ""id"": ""7812e60d-5342-4799-9d71-37a9e615981d"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_RecenterCamera"", ""type"": ""Button"", ""id"": ""0f4034e4-1b5a-4317-b95b-5071f1bc1711"", ""expectedControlType"": ""Button""},
                {""name"": ""Ship_Map"", ""type"": ""Button"", ""id"": ""0219a789-bd32-4cbd-b89e-71784b509d98"", ""expectedControlType"": ""Button""},
                {""name"": ""Zoom"", ""type"": ""Value"", ""id"": ""8f6e78ed-3343-4ab9-a587-2a505c1d545a"", ""expectedControlType"": ""Axis"", ""initialStateCheck"": true},
                {""name"": ""ScrollZoom"", ""type"": ""Value"", ""id"": ""bfd15617-14ef-4b40-a116-2fbeaf0652c1"", ""expectedControlType"": ""Axis"", ""initialStateCheck"": true},
                {""name"": ""Menu"", ""type"": ""Button"", ""id"": ""92ff3bcc-70ba-462d-b9cb-ed3b171b4bd8"", ""expectedControlType"": ""Button""},
                {""name"": ""KeyPressed"", ""type"": ""Button"", ""id"": ""12fc30df-feb5-4f74-ba99-b5a077999976"", ""expectedControlType"": ""Button""},
                {""name"": ""AnyGamepadButton"", ""type"": ""PassThrough"", ""id"": ""4d7efc4f-ba5c-4451-894c-73a6500f6753"", ""expectedControlType"": ""Button""}
            ],
            ""bindings"": [
                {""name"": ""WASD"", ""id"": ""97b7b742-82e4-426f-bfbc-0e15e5edfaba"", ""path"": ""2DVector"", ""groups"": """", ""action"": ""Ship_Move"", ""isComposite"": true},
                {""name"": ""up"", ""id"": ""63f105dd-cf1b-46bb-afad-b9afa2d4d022"", ""path"": ""<Keyboard>/w"", ""groups"": ""Keyboard"", ""action"": ""Ship_Move"", ""isPartOfComposite"": true},
                {""name"": ""down"", ""id"": ""453ca1fd-896a-4dc5-8932-67a7000f93df"", ""path"": ""<Keyboard>/s"", ""groups"": ""Keyboard"", ""action"": ""Ship_Move"", ""isPartOfComposite"": true},
                {""name"": ""left"", ""id"": ""a718fafa-5e95-4b3e-b2a5-5c47be62ef37"", ""path"": ""<Keyboard>/a"", ""groups"": ""Keyboard"", ""action"": ""Ship_Move"", ""isPartOfComposite"": true},
                {""name"": ""right"", ""id"": ""6d385abe-2a3d-48e4-8c15-bf09a2781242"", ""path"": ""<Keyboard>/d"", ""groups"": ""Keyboard"", ""action"": ""Ship_Move"", ""isPartOfComposite"": true},
                {""name"": """", ""id"": ""5ffd9635-262b-44bc-9216-f628d8e00a6c"", ""path"": ""<Gamepad>/leftStick"", ""groups"": ""Controller"", ""action"": ""Ship_Move""},
                {""name"": """", ""id"": ""89f489d3-bba0-4419-add6-09052fd15ddf"", ""path"": ""<Mouse>/delta"", ""groups"": ""Keyboard"", ""action"": ""Ship_Look""},
                {""name"": """", ""id"": ""8bfa8bce-f44d-461a-b47c-6d4320ba32d1"", ""path"": ""<Gamepad>/rightStick"", ""groups"": ""Controller"", ""action"": ""Ship_Look""},
                {""name"": """", ""id"": ""fe3e8dd6-378e-43de-9215-e2c28a9000df"", ""path"": ""<Keyboard>/leftShift"", ""groups"": ""Keyboard"", ""action"": ""Ship_Boost""},
                {""name"": """", ""id"": ""d0295302-2570-4ea2-84cb-112be656cbb8"", ""path"": ""<Gamepad>/leftStickPress"", ""groups"": ""Controller"", ""action"": ""Ship_Boost""},
                {""name"": """", ""id"": ""21949be0-72a6-4eca-8e01-ac7f3c567cbd"", ""path"": ""<Keyboard>/x"", ""groups"": ""Keyboard"", ""action"": ""Ship_Exit""},
                {""name"": """", ""id"": ""26e188dd-d7da-4dcb-a622-b91874795da1"", ""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Controller"", ""action"": ""Ship_Exit""},
                {""name"": """", ""id"": ""29518b25-9ef3-444d-9edb-3026928551d3"", ""path"": ""<Keyboard>/space"", ""groups"": ""Keyboard"", ""action"": ""Ship_Ascend""},
                {""name"": """", ""id"": ""87d0e339-a475-4020-bd26-9094c74fa521"", ""path"": ""<Gamepad>/rightTrigger"", ""groups"": ""Controller"", ""action"": ""Ship_Ascend""},
                {""name"": """", ""id"": ""56a34cf1-f86a-4943-8cca-8a16d3786434"", ""path"": ""<Keyboard>/c"", ""groups"": ""Keyboard"", ""action"": ""Ship_Descend""},
                {""name"": """", ""id"": ""109de515-602d-4834-93cc-142893c0bee7"", ""path"": ""<Gamepad>/leftTrigger"", ""groups"": ""Controller"", ""action"": ""Ship_Descend""},
                {""name"": """", ""id"": ""fbc7eaf2-6a8f-4d38-8a36-c20d68c9318b"", ""path"": ""<Keyboard>/r"", ""groups"": ""Keyboard"", ""action"": ""Ship_TiltUp""},
                {""name"": """", ""id"": ""7d078f7e-ce7b-4e7a-8e26-584a06b3bc5c"", ""path"": ""<Gamepad>/rightShoulder"", ""groups"": ""Controller"", ""action"": ""Ship_TiltUp""},
                {""name"": """", ""id"": ""d5118ab5-af43-46c4-8a64-f9837dcfe448"", ""path"": ""<Keyboard>/f"", ""groups"": ""Keyboard"", ""action"": ""Ship_TiltDown""},
                {""name"": """", ""id"": ""3dcd029d-6bad-4120-bdd0-4502311ac26e"", ""path"": ""<Gamepad>/leftShoulder"", ""groups"": ""Controller"", ""action"": ""Ship_TiltDown""},
                {""name"": """", ""id"": ""9e4bdd62-1a5a-43ed-9020-f6e24c87d884"", ""path"": ""<Keyboard>/e"", ""groups"": ""Keyboard"", ""action"": ""Ship_Interact""},
                {""name"": """", ""id"": ""521be678-8c1c-4480-aa54-886c7b77d579"", ""path"": ""<Gamepad>/buttonWest"", ""groups"": ""Controller"", ""action"": ""Ship_Interact""},
                {""name"": """", ""id"": ""943eee42-9941-4fe9-863e-fdc3b6dce471"", ""path"": ""<Keyboard>/q"", ""groups"": ""Keyboard"", ""action"": ""Ship_Reverse""},
                {""name"": """", ""id"": ""f8bd1ecf-7113-48ed-9dad-a70b26222382"", ""path"": ""<Gamepad>/buttonNorth"", ""groups"": ""Controller"", ""action"": ""Ship_Reverse""},
                {""name"": """", ""id"": ""8b5fa6c0-b4fc-46a6-a99f-7c4c4347d0f8"", ""path"": ""<Keyboard>/v"", ""groups"": ""Keyboard"", ""action"": ""Ship_RecenterCamera""},
                {""name"": """", ""id"": ""114a3184-a050-4348-9e7a-193c36fe9812"", ""path"": ""<Gamepad>/rightStickPress"", ""groups"": ""Controller"", ""action"": ""Ship_RecenterCamera""},
                {""name"": """", ""id"": ""cde298b1-58f0-44e0-9036-f49a92759259"", ""path"": ""<Keyboard>/m"", ""groups"": ""Keyboard"", ""action"": ""Ship_Map""},
                {""name"": """", ""id"": ""4dd88659-fc44-4b9a-833d-dbc275efff92"", ""path"": ""<Gamepad>/select"", ""groups"": ""Controller"", ""action"": ""Ship_Map""},
                {""name"": ""Keys"", ""id"": ""411c2f02-7ec3-48be-93b2-d2b4561d9353"", ""path"": ""1DAxis"", ""groups"": """", ""action"": ""Zoom"", ""isComposite"": true},
                {""name"": ""negative"", ""id"": ""d1ee7502-e55f-4e53-a875-24fd7769faef"", ""path"": ""<Keyboard>/minus"", ""groups"": ""Keyboard"", ""action"": ""Zoom"", ""isPartOfComposite"": true},
                {""name"": ""positive"", ""id"": ""f0aaccfd-4af4-45ed-b10e-04c673eb3806"", ""path"": ""<Keyboard>/equals"", ""groups"": ""Keyboard"", ""action"": ""Zoom"", ""isPartOfComposite"": true},
                {""name"": ""DPad"", ""id"": ""4d2cb3ac-fb49-4fcf-ad0e-3782fe9251c6"", ""path"": ""1DAxis"", ""groups"": """", ""action"": ""Zoom"", ""isComposite"": true},
                {""name"": ""negative"", ""id"": ""6b94bdf7-34ba-4ec7-abd9-05128d0b50bd"", ""path"": ""<Gamepad>/dpad/down"", ""groups"": ""Controller"", ""action"": ""Zoom"", ""isPartOfComposite"": true},
                {""name"": ""positive"", ""id"": ""5a738c4e-ad68-4692-a3e7-50be193353f5"", ""path"": ""<Gamepad>/dpad/up"", ""groups"": ""Controller"", ""action"": ""Zoom"", ""isPartOfComposite"": true},
                {""name"": """", ""id"": ""f3a4ef16-af8c-4787-acff-f4915a0fdb2a"", ""path"": ""<Mouse>/scroll/y"", ""groups"": ""Keyboard"", ""action"": ""ScrollZoom""},
                {""name"": """", ""id"": ""dec4e156-20b0-4895-a9a6-831ad93cfba6"", ""path"": ""<Keyboard>/escape"", ""groups"": ""Keyboard"", ""action"": ""Menu""},
                {""name"": """", ""id"": ""00579bb7-df6d-4d79-9752-5e1f354ffa9d"", ""path"": ""<Gamepad>/start"", ""groups"": ""Controller"", ""action"": ""Menu""},
                {""name"": """", ""id"": ""85b1b71a-28ea-408d-bd4e-88ae5cc08539"", ""path"": ""<Keyboard>/anyKey"", ""groups"": ""Keyboard"", ""action"": ""KeyPressed""},
                {""name"": """", ""id"": ""6582efa1-77e5-46f5-bfeb-5f09bba0e063"", ""path"": ""<Gamepad>/<Button>"", ""groups"": ""Controller"", ""action"": ""AnyGamepadButton""}
            ]
        },
        {
            ""name"": ""Debug"", ""id"": ""bdcbbd09-cff3-4b34-95ea-be7d206d8da4"",
            ""actions"": [
                {""name"": ""Debug1"", ""type"": ""Button"", ""id"": ""7d61a811-00be-4238-b20d-363de9e9a31d"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug2"", ""type"": ""Button"", ""id"": ""5faa0002-141e-401a-a381-90123622f2dc"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug3"", ""type"": ""Button"", ""id"": ""70f6b9b7-7703-4129-acf4-cc5bcaf80fb9"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug4"", ""type"": ""Button"", ""id"": ""267b8670-7720-40fb-b1c2-50203b76eb17"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug5"", ""type"": ""Button"", ""id"": ""ed578609-57f6-44bf-b295-2e658863bb97"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug6"", ""type"": ""Button"", ""id"": ""b49dfd43-1053-4cd2-89db-8754209ab7d7"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug7"", ""type"": ""Button"", ""id"": ""d15cf3ee-97a3-4544-9f38-ddf004487db5"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug8"", ""type"": ""Button"", ""id"": ""e16462d9-a922-4888-857a-16fd8d2a4f61"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug9"", ""type"": ""Button"", ""id"": ""3effa9e0-e700-425a-a420-8bbc18d5b8dd"", ""expectedControlType"": ""Button""},
                {""name"": ""Debug10"", ""type"": ""Button"", ""id"": ""d677d5bd-994c-4fa4-9dec-b36e3b54c3fe"", ""expectedControlType"": ""Button""},
                {""name"": ""DebugSave"", ""type"": ""Button"", ""id"": ""6548ad6c-e586-4356-8d09-dc900d0bb95e"", ""expectedControlType"": ""Button""},
                {""name"": ""DebugFly"", ""type"": ""Value"", ""id"": ""b53779cd-fcb2-4f16-9bc5-1dbc7591fa4f"", ""expectedControlType"": ""Axis"", ""initialStateCheck"": true}
            ],
            ""bindings"": [
                {""name"": """", ""id"": ""c18ac179-217f-474e-9b3d-046eb68391c6"", ""path"": ""<Keyboard>/f1"", ""groups"": ""Keyboard"", ""action"": ""Debug1""},
                {""name"": """", ""id"": ""71175af4-21e4-44a0-a9a4-24fd69a7f4c0"", ""path"": ""<Keyboard>/f2"", ""groups"": ""Keyboard"", ""action"": ""Debug2""},
                {""name"": """", ""id"": ""1e7ed971-deb1-4d77-87d8-8f3b8f683303"", ""path"": ""<Keyboard>/f3"", ""groups"": ""Keyboard"", ""action"": ""Debug3""},
                {""name"": """", ""id"": ""64b712d4-b6b2-4865-a0dd-0a72c37464dc"", ""path"": ""<Keyboard>/f4"", ""groups"": ""Keyboard"", ""action"": ""Debug4""},
                {""name"": """", ""id"": ""75ae951c-9617-4cb3-a758-92fde04a2b3e"", ""path"": ""<Keyboard>/f5"", ""groups"": ""Keyboard"", ""action"": ""Debug5""},
                {""name"": """", ""id"": ""1be30a6e-c767-4976-b128-5eaeb3d4b7c8"", ""path"": ""<Keyboard>/f6"", ""groups"": ""Keyboard"", ""action"": ""Debug6""},
                {""name"": """", ""id"": ""7a1c70dc-6136-4b29-b35a-fec3fa5fb5d3"", ""path"": ""<Keyboard>/f7"", ""groups"": ""Keyboard"", ""action"": ""Debug7""},
                {""name"": """", ""id"": ""50cacf7c-7174-4618-97dd-b80ed99e6dfe"", ""path"": ""<Keyboard>/f8"", ""groups"": ""Keyboard"", ""action"": ""Debug8""},
                {""name"": """", ""id"": ""7a991b10-c4c6-40ea-885b-e1f6e1d53dfc"", ""path"": ""<Keyboard>/f9"", ""groups"": ""Keyboard"", ""action"": ""Debug9""},
                {""name"": """", ""id"": ""530f6ca7-f906-4747-b947-27ade276fff1"", ""path"": ""<Keyboard>/f10"", ""groups"": ""Keyboard"", ""action"": ""Debug10""},
                {""name"": """", ""id"": ""4e0c7502-b51b-4cf7-9231-cd6107c7904b"", ""path"": ""<Keyboard>/f11"", ""groups"": ""Keyboard"", ""action"": ""DebugSave""},
                {""name"": ""PageKeys"", ""id"": ""1ee122c2-e897-4db6-a38e-30e791749478"", ""path"": ""1DAxis"", ""groups"": """", ""action"": ""DebugFly"", ""isComposite"": true},
                {""name"": ""negative"", ""id"": ""93e139be-bba7-4541-80d5-973b523a860e"", ""path"": ""<Keyboard>/pageDown"", ""groups"": ""Keyboard"", ""action"": ""DebugFly"", ""isPartOfComposite"": true},
                {""name"": ""positive"", ""id"": ""b039ab06-8b97-45d5-a946-4bc9af5532c8"", ""path"": ""<Keyboard>/pageUp"", ""groups"": ""Keyboard"", ""action"": ""DebugFly"", ""isPartOfComposite"": true}
            ]
        }
    ],
    ""controlSchemes"": [
        {""name"": ""Keyboard"", ""bindingGroup"": ""Keyboard"", ""devices"": [{""devicePath"": ""<Keyboard>"", ""isOptional"": false, ""isOR"": false}, {""devicePath"": ""<Mouse>"", ""isOptional"": false, ""isOR"": false}]},
        {""name"": ""Controller"", ""bindingGroup"": ""Controller"", ""devices"": [{""devicePath"": ""<Gamepad>"", ""isOptional"": false, ""isOR"": false}]}
    ]
}");
        // Player
        m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
        m_Player_Move = m_Player.FindAction("Move", throwIfNotFound: true);
        m_Player_Look = m_Player.FindAction("Look", throwIfNotFound: true);
        m_Player_Jump = m_Player.FindAction("Jump", throwIfNotFound: true);
        m_Player_Sprint = m_Player.FindAction("Sprint", throwIfNotFound: true);
        m_Player_Crouch = m_Player.FindAction("Crouch", throwIfNotFound: true);
        m_Player_Inventory = m_Player.FindAction("Inventory", throwIfNotFound: true);
        m_Player_Interact = m_Player.FindAction("Interact", throwIfNotFound: true);
        m_Player_Attack = m_Player.FindAction("Attack", throwIfNotFound: true);
        m_Player_Spell = m_Player.FindAction("Spell", throwIfNotFound: true);
        m_Player_Block = m_Player.FindAction("Block", throwIfNotFound: true);
        m_Player_Menu = m_Player.FindAction("Menu", throwIfNotFound: true);
        m_Player_Item = m_Player.FindAction("Item", throwIfNotFound: true);
        m_Player_SwitchWeapon = m_Player.FindAction("SwitchWeapon", throwIfNotFound: true);
        m_Player_HolsterWeapon = m_Player.FindAction("HolsterWeapon", throwIfNotFound: true);
        m_Player_SwitchSpell = m_Player.FindAction("SwitchSpell", throwIfNotFound: true);
        m_Player_SwitchItem = m_Player.FindAction("SwitchItem", throwIfNotFound: true);
        m_Player_Map = m_Player.FindAction("Map", throwIfNotFound: true);
        m_Player_KeyPressed = m_Player.FindAction("KeyPressed", throwIfNotFound: true);
        m_Player_AnyGamepadButton = m_Player.FindAction("AnyGamepadButton", throwIfNotFound: true);
        m_Player_DebugPublic = m_Player.FindAction("DebugPublic", throwIfNotFound: true);
        // UI
        m_UI = asset.FindActionMap("UI", throwIfNotFound: true);
        m_UI_Cancel = m_UI.FindAction("Cancel", throwIfNotFound: true);
        m_UI_Confirm = m_UI.FindAction("Confirm", throwIfNotFound: true);
        m_UI_Inventory = m_UI.FindAction("Inventory", throwIfNotFound: true);
        m_UI_Map = m_UI.FindAction("Map", throwIfNotFound: true);
        m_UI_Menu = m_UI.FindAction("Menu", throwIfNotFound: true);
        m_UI_PageLeft = m_UI.FindAction("PageLeft", throwIfNotFound: true);
        m_UI_PageRight = m_UI.FindAction("PageRight", throwIfNotFound: true);
        m_UI_PanelLeft = m_UI.FindAction("PanelLeft", throwIfNotFound: true);
        m_UI_PanelRight = m_UI.FindAction("PanelRight", throwIfNotFound: true);
        m_UI_Scroll = m_UI.FindAction("Scroll", throwIfNotFound: true);
        m_UI_GamepadUIStick = m_UI.FindAction("GamepadUIStick", throwIfNotFound: true);
        m_UI_KeyPressed = m_UI.FindAction("KeyPressed", throwIfNotFound: true);
        m_UI_AnyGamepadButton = m_UI.FindAction("AnyGamepadButton", throwIfNotFound: true);
        m_UI_DebugPublic = m_UI.FindAction("DebugPublic", throwIfNotFound: true);
        // Airship
        m_Airship = asset.FindActionMap("Airship", throwIfNotFound: true);
        m_Airship_Ship_Move = m_Airship.FindAction("Ship_Move", throwIfNotFound: true);
        m_Airship_Ship_Look = m_Airship.FindAction("Ship_Look", throwIfNotFound: true);
        m_Airship_Ship_Boost = m_Airship.FindAction("Ship_Boost", throwIfNotFound: true);
        m_Airship_Ship_Exit = m_Airship.FindAction("Ship_Exit", throwIfNotFound: true);
        m_Airship_Ship_Ascend = m_Airship.FindAction("Ship_Ascend", throwIfNotFound: true);
        m_Airship_Ship_Descend = m_Airship.FindAction("Ship_Descend", throwIfNotFound: true);
        m_Airship_Ship_TiltUp = m_Airship.FindAction("Ship_TiltUp", throwIfNotFound: true);
        m_Airship_Ship_TiltDown = m_Airship.FindAction("Ship_TiltDown", throwIfNotFound: true);
        m_Airship_Ship_Interact = m_Airship.FindAction("Ship_Interact", throwIfNotFound: true);
        m_Airship_Ship_Reverse = m_Airship.FindAction("Ship_Reverse", throwIfNotFound: true);
        m_Airship_Ship_RecenterCamera = m_Airship.FindAction("Ship_RecenterCamera", throwIfNotFound: true);
        m_Airship_Ship_Map = m_Airship.FindAction("Ship_Map", throwIfNotFound: true);
        m_Airship_Zoom = m_Airship.FindAction("Zoom", throwIfNotFound: true);
        m_Airship_ScrollZoom = m_Airship.FindAction("ScrollZoom", throwIfNotFound: true);
        m_Airship_Menu = m_Airship.FindAction("Menu", throwIfNotFound: true);
        m_Airship_KeyPressed = m_Airship.FindAction("KeyPressed", throwIfNotFound: true);
        m_Airship_AnyGamepadButton = m_Airship.FindAction("AnyGamepadButton", throwIfNotFound: true);
        // Debug
        m_Debug = asset.FindActionMap("Debug", throwIfNotFound: true);
        m_Debug_Debug1 = m_Debug.FindAction("Debug1", throwIfNotFound: true);
        m_Debug_Debug2 = m_Debug.FindAction("Debug2", throwIfNotFound: true);
        m_Debug_Debug3 = m_Debug.FindAction("Debug3", throwIfNotFound: true);
        m_Debug_Debug4 = m_Debug.FindAction("Debug4", throwIfNotFound: true);
        m_Debug_Debug5 = m_Debug.FindAction("Debug5", throwIfNotFound: true);
        m_Debug_Debug6 = m_Debug.FindAction("Debug6", throwIfNotFound: true);
        m_Debug_Debug7 = m_Debug.FindAction("Debug7", throwIfNotFound: true);
        m_Debug_Debug8 = m_Debug.FindAction("Debug8", throwIfNotFound: true);
        m_Debug_Debug9 = m_Debug.FindAction("Debug9", throwIfNotFound: true);
        m_Debug_Debug10 = m_Debug.FindAction("Debug10", throwIfNotFound: true);
        m_Debug_DebugSave = m_Debug.FindAction("DebugSave", throwIfNotFound: true);
        m_Debug_DebugFly = m_Debug.FindAction("DebugFly", throwIfNotFound: true);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    // Player
    private readonly InputActionMap m_Player;
    private readonly InputAction m_Player_Move;
    private readonly InputAction m_Player_Look;
    private readonly InputAction m_Player_Jump;
    private readonly InputAction m_Player_Sprint;
    private readonly InputAction m_Player_Crouch;
    private readonly InputAction m_Player_Inventory;
    private readonly InputAction m_Player_Interact;
    private readonly InputAction m_Player_Attack;
    private readonly InputAction m_Player_Spell;
    private readonly InputAction m_Player_Block;
    private readonly InputAction m_Player_Menu;
    private readonly InputAction m_Player_Item;
    private readonly InputAction m_Player_SwitchWeapon;
    private readonly InputAction m_Player_HolsterWeapon;
    private readonly InputAction m_Player_SwitchSpell;
    private readonly InputAction m_Player_SwitchItem;
    private readonly InputAction m_Player_Map;
    private readonly InputAction m_Player_KeyPressed;
    private readonly InputAction m_Player_AnyGamepadButton;
    private readonly InputAction m_Player_DebugPublic;
    public struct PlayerActions
    {
        private DelusionInputAsset m_Wrapper;
        public PlayerActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Move => m_Wrapper.m_Player_Move;
        public InputAction Look => m_Wrapper.m_Player_Look;
        public InputAction Jump => m_Wrapper.m_Player_Jump;
        public InputAction Sprint => m_Wrapper.m_Player_Sprint;
        public InputAction Crouch => m_Wrapper.m_Player_Crouch;
        public InputAction Inventory => m_Wrapper.m_Player_Inventory;
        public InputAction Interact => m_Wrapper.m_Player_Interact;
        public InputAction Attack => m_Wrapper.m_Player_Attack;
        public InputAction Spell => m_Wrapper.m_Player_Spell;
        public InputAction Block => m_Wrapper.m_Player_Block;
        public InputAction Menu => m_Wrapper.m_Player_Menu;
        public InputAction Item => m_Wrapper.m_Player_Item;
        public InputAction SwitchWeapon => m_Wrapper.m_Player_SwitchWeapon;
        public InputAction HolsterWeapon => m_Wrapper.m_Player_HolsterWeapon;
        public InputAction SwitchSpell => m_Wrapper.m_Player_SwitchSpell;
        public InputAction SwitchItem => m_Wrapper.m_Player_SwitchItem;
        public InputAction Map => m_Wrapper.m_Player_Map;
        public InputAction KeyPressed => m_Wrapper.m_Player_KeyPressed;
        public InputAction AnyGamepadButton => m_Wrapper.m_Player_AnyGamepadButton;
        public InputAction DebugPublic => m_Wrapper.m_Player_DebugPublic;
        public InputActionMap Get() { return m_Wrapper.m_Player; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }
    public PlayerActions Player => new PlayerActions(this);

    // UI
    private readonly InputActionMap m_UI;
    private readonly InputAction m_UI_Cancel;
    private readonly InputAction m_UI_Confirm;
    private readonly InputAction m_UI_Inventory;
    private readonly InputAction m_UI_Map;
    private readonly InputAction m_UI_Menu;
    private readonly InputAction m_UI_PageLeft;
    private readonly InputAction m_UI_PageRight;
    private readonly InputAction m_UI_PanelLeft;
    private readonly InputAction m_UI_PanelRight;
    private readonly InputAction m_UI_Scroll;
    private readonly InputAction m_UI_GamepadUIStick;
    private readonly InputAction m_UI_KeyPressed;
    private readonly InputAction m_UI_AnyGamepadButton;
    private readonly InputAction m_UI_DebugPublic;
    public struct UIActions
    {
        private DelusionInputAsset m_Wrapper;
        public UIActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Cancel => m_Wrapper.m_UI_Cancel;
        public InputAction Confirm => m_Wrapper.m_UI_Confirm;
        public InputAction Inventory => m_Wrapper.m_UI_Inventory;
        public InputAction Map => m_Wrapper.m_UI_Map;
        public InputAction Menu => m_Wrapper.m_UI_Menu;
        public InputAction PageLeft => m_Wrapper.m_UI_PageLeft;
        public InputAction PageRight => m_Wrapper.m_UI_PageRight;
        public InputAction PanelLeft => m_Wrapper.m_UI_PanelLeft;
        public InputAction PanelRight => m_Wrapper.m_UI_PanelRight;
        public InputAction Scroll => m_Wrapper.m_UI_Scroll;
        public InputAction GamepadUIStick => m_Wrapper.m_UI_GamepadUIStick;
        public InputAction KeyPressed => m_Wrapper.m_UI_KeyPressed;
        public InputAction AnyGamepadButton => m_Wrapper.m_UI_AnyGamepadButton;
        public InputAction DebugPublic => m_Wrapper.m_UI_DebugPublic;
        public InputActionMap Get() { return m_Wrapper.m_UI; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }
    public UIActions UI => new UIActions(this);

    // Airship
    private readonly InputActionMap m_Airship;
    private readonly InputAction m_Airship_Ship_Move;
    private readonly InputAction m_Airship_Ship_Look;
    private readonly InputAction m_Airship_Ship_Boost;
    private readonly InputAction m_Airship_Ship_Exit;
    private readonly InputAction m_Airship_Ship_Ascend;
    private readonly InputAction m_Airship_Ship_Descend;
    private readonly InputAction m_Airship_Ship_TiltUp;
    private readonly InputAction m_Airship_Ship_TiltDown;
    private readonly InputAction m_Airship_Ship_Interact;
    private readonly InputAction m_Airship_Ship_Reverse;
    private readonly InputAction m_Airship_Ship_RecenterCamera;
    private readonly InputAction m_Airship_Ship_Map;
    private readonly InputAction m_Airship_Zoom;
    private readonly InputAction m_Airship_ScrollZoom;
    private readonly InputAction m_Airship_Menu;
    private readonly InputAction m_Airship_KeyPressed;
    private readonly InputAction m_Airship_AnyGamepadButton;
    public struct AirshipActions
    {
        private DelusionInputAsset m_Wrapper;
        public AirshipActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Ship_Move => m_Wrapper.m_Airship_Ship_Move;
        public InputAction Ship_Look => m_Wrapper.m_Airship_Ship_Look;
        public InputAction Ship_Boost => m_Wrapper.m_Airship_Ship_Boost;
        public InputAction Ship_Exit => m_Wrapper.m_Airship_Ship_Exit;
        public InputAction Ship_Ascend => m_Wrapper.m_Airship_Ship_Ascend;
        public InputAction Ship_Descend => m_Wrapper.m_Airship_Ship_Descend;
        public InputAction Ship_TiltUp => m_Wrapper.m_Airship_Ship_TiltUp;
        public InputAction Ship_TiltDown => m_Wrapper.m_Airship_Ship_TiltDown;
        public InputAction Ship_Interact => m_Wrapper.m_Airship_Ship_Interact;
        public InputAction Ship_Reverse => m_Wrapper.m_Airship_Ship_Reverse;
        public InputAction Ship_RecenterCamera => m_Wrapper.m_Airship_Ship_RecenterCamera;
        public InputAction Ship_Map => m_Wrapper.m_Airship_Ship_Map;
        public InputAction Zoom => m_Wrapper.m_Airship_Zoom;
        public InputAction ScrollZoom => m_Wrapper.m_Airship_ScrollZoom;
        public InputAction Menu => m_Wrapper.m_Airship_Menu;
        public InputAction KeyPressed => m_Wrapper.m_Airship_KeyPressed;
        public InputAction AnyGamepadButton => m_Wrapper.m_Airship_AnyGamepadButton;
        public InputActionMap Get() { return m_Wrapper.m_Airship; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }
    public AirshipActions Airship => new AirshipActions(this);

    // Debug
    private readonly InputActionMap m_Debug;
    private readonly InputAction m_Debug_Debug1;
    private readonly InputAction m_Debug_Debug2;
    private readonly InputAction m_Debug_Debug3;
    private readonly InputAction m_Debug_Debug4;
    private readonly InputAction m_Debug_Debug5;
    private readonly InputAction m_Debug_Debug6;
    private readonly InputAction m_Debug_Debug7;
    private readonly InputAction m_Debug_Debug8;
    private readonly InputAction m_Debug_Debug9;
    private readonly InputAction m_Debug_Debug10;
    private readonly InputAction m_Debug_DebugSave;
    private readonly InputAction m_Debug_DebugFly;
    public struct DebugActions
    {
        private DelusionInputAsset m_Wrapper;
        public DebugActions(DelusionInputAsset wrapper) { m_Wrapper = wrapper; }
        public InputAction Debug1 => m_Wrapper.m_Debug_Debug1;
        public InputAction Debug2 => m_Wrapper.m_Debug_Debug2;
        public InputAction Debug3 => m_Wrapper.m_Debug_Debug3;
        public InputAction Debug4 => m_Wrapper.m_Debug_Debug4;
        public InputAction Debug5 => m_Wrapper.m_Debug_Debug5;
        public InputAction Debug6 => m_Wrapper.m_Debug_Debug6;
        public InputAction Debug7 => m_Wrapper.m_Debug_Debug7;
        public InputAction Debug8 => m_Wrapper.m_Debug_Debug8;
        public InputAction Debug9 => m_Wrapper.m_Debug_Debug9;
        public InputAction Debug10 => m_Wrapper.m_Debug_Debug10;
        public InputAction DebugSave => m_Wrapper.m_Debug_DebugSave;
        public InputAction DebugFly => m_Wrapper.m_Debug_DebugFly;
        public InputActionMap Get() { return m_Wrapper.m_Debug; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }
    public DebugActions Debug => new DebugActions(this);
}
