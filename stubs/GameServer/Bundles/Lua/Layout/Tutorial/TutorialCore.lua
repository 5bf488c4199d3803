-- The tutorial's core script. It runs with the Tutorial behaviour (owner) and returns the functions
-- that Tutorial's instruction loop calls, one per instruction, with the instruction's parameter
-- table. The loop waits for owner:StepNext() after each instruction, except where Tutorial steps
-- on by itself (Message, Visible/UnVisible, YCall, OpeningMovie, a delayed UnMask).
local owner, fields = ...

local Core = {}
local loadingTexts = {}

local function static(_type, _member)
	return LuaBridge:GetStaticProperty(_type, _member)
end

local function find(_path)
	if _path == nil then
		return nil
	end
	return LuaBridge:CallStatic("UnityEngine", "GameObject", "Find", { _path })
end

local function sceneId(_name)
	return LuaBridge:ParseEnum("Saga", "SceneManager", "SceneId", _name)
end

local function step()
	owner:StepNext()
end

-- Scene flow ------------------------------------------------------------------------------------

-- The scene may go on with its start-up.
function Core.StartScene(_p)
	step()
end

-- The scene's start-up is over (its loading screen would have gone).
function Core.WaitSceneInit(_p)
	step()
end

-- { id = "QUEST_MAP" }: goes to that scene. The tutorial of the new scene carries on from the
-- progress; in the scene already, the instruction is done.
function Core.LoadScene(_p)
	local sceneManager = static("SceneManager", "Instance")
	local id = sceneId(_p.id)
	if sceneManager.CurrentScene == id then
		step()
		return
	end
	sceneManager:LoadScene(id)
end

-- { isActive = bool }: shows or lifts the loading screen.
function Core.Loading(_p)
	local loading = Saga.LoadingManager.Instance
	if _p.isActive then
		loading:ShowLoading(1.0)
	else
		loading:FadeIn()
	end
	step()
end

-- Input -----------------------------------------------------------------------------------------

-- { path = "..." }: only that object takes input; no path lifts the restriction.
function Core.Restrict(_p)
	owner.inputModule:SetRestrictTarget(find(_p.path), 0, nil)
	step()
end

-- { enable = bool }: holds back all input, or lets it through again.
function Core.BlockInput(_p)
	owner.inputModule:BlockInput(_p.enable ~= false)
	step()
end

-- { path = "..." }: points at the object and lets only it take input.
function Core.Navigate(_p)
	Core.Arrow(_p)
	owner.inputModule:SetRestrictTarget(find(_p.path), 0, nil)
end

-- { path = "...", enable = bool }: makes the object's button or graphic take taps or not.
function Core.RayTarget(_p)
	local target = find(_p.path)
	local graphic = target and target:GetComponent("Image")
	if graphic ~= nil then
		graphic.raycastTarget = _p.enable ~= false
	end
	step()
end

-- { path = "...", enable = bool }: turns the object's button on or off.
function Core.Enabled(_p)
	local target = find(_p.path)
	local button = target and target:GetComponent("Button")
	if button ~= nil then
		button.interactable = _p.enable ~= false
	end
	step()
end

-- Actions on the scene --------------------------------------------------------------------------

-- { path = "...", component = "Class", method = "Name" }: calls the component's method.
function Core.Invoke(_p)
	local target = find(_p.path)
	local component = target and target:GetComponent(_p.component)
	if component ~= nil then
		LuaBridge:Call(component, _p.method)
	end
	step()
end

-- { path = "..." }: presses the button.
function Core.InvokeButton(_p)
	local target = find(_p.path)
	local button = target and target:GetComponent("Button")
	if button ~= nil then
		button.onClick:Invoke()
	end
	step()
end

-- { path = "...", value = bool }: sets the toggle.
function Core.InvokeToggle(_p)
	local target = find(_p.path)
	local toggle = target and target:GetComponent("Toggle")
	if toggle ~= nil then
		toggle.isOn = _p.value ~= false
	end
	step()
end

-- Guidance (drawing only: the instruction is done at once) --------------------------------------

function Core.Mask(_p)
	step()
end

-- Tutorial has already stepped on for a delayed one.
function Core.UnMask(_p)
	if _p.delay == nil then
		step()
	end
end

function Core.HighLight(_p)
	step()
end

function Core.UnHighLight(_p)
	step()
end

-- { path = "..." }: shows the arrow on the object.
function Core.Arrow(_p)
	local arrow = owner.currentArrow
	local target = find(_p.path)
	if target ~= nil then
		arrow.transform:SetParent(target.transform, false)
	end
	arrow:SetActive(true)
	step()
end

function Core.UnArrow(_p)
	owner.currentArrow:SetActive(false)
	step()
end

-- { path = "..." }: whether the object is shown (Tutorial waits until it is).
function Core.Visible(_p)
	local target = find(_p.path)
	return target ~= nil and target.activeInHierarchy
end

function Core.UnVisible(_p)
	local target = find(_p.path)
	return target == nil or not target.activeInHierarchy
end

-- Texts and media -------------------------------------------------------------------------------

-- { key = "..." }: the text Tutorial shows in a message box (from the tutorial text table).
function Core.Message(_p)
	return static("I18n", "Instance"):t(_p.key, "tutorial")
end

-- YCall { file = "tutorial" }: loads a text table; true once it is loaded (Tutorial calls again until then).
function Core.LoadText(_p)
	local i18n = static("I18n", "Instance")
	if i18n:IsLoaded(_p.file) then
		return true
	end
	if not loadingTexts[_p.file] then
		loadingTexts[_p.file] = true
		i18n:Load(_p.file)
	end
	return false
end

-- { path = "..." }: the movie to play.
function Core.OpeningMovie(_p)
	return _p.path
end

-- { enable = bool }: sound effects on or off.
function Core.EnabledSE(_p)
	Saga.SoundPlayer.Instance.enabledSE = _p.enable ~= false
	step()
end

-- { enable = bool }: stops the music, or plays { bgm = number } again.
function Core.EnabledBGM(_p)
	local sound = Saga.SoundPlayer.Instance
	if _p.enable == false then
		sound:StopBGM()
	elseif _p.bgm ~= nil then
		sound:SetBGM(_p.bgm)
	end
	step()
end

-- Waits -----------------------------------------------------------------------------------------

-- Called before ("pre") and after ("post") Tutorial waits for { time | frame | endOfFrame | fixUpdate }.
function Core.Wait(_p, _when)
	if _when == "post" then
		step()
	end
end

-- The quest party: each unit is pointed at in turn.
function Core.PreSeekQuestParty(_unit, _p)
	local arrow = owner.currentArrow
	arrow.transform:SetParent(_unit.transform, false)
	arrow:SetActive(true)
	step()
end

function Core.PostSeekQuestParty(_unit, _p)
	owner.currentArrow:SetActive(false)
end

-- Progress --------------------------------------------------------------------------------------

-- { phase = n, addStep = bool, save = bool }: sends the progress now (saved unless save = false).
function Core.SendProgress(_p)
	owner:SendProgress(_p.addStep == true, _p.phase, _p.save ~= false)
	step()
end

-- { packet = id, phase = n, addStep = bool, save = bool }: the progress goes with that packet.
function Core.AppendProgress(_p)
	owner:AppendProgress(_p.packet, _p.addStep == true, _p.phase, _p.save ~= false)
	step()
end

return Core
